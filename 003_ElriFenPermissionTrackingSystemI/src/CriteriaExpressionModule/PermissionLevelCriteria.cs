/*
 * Immutable criterion holding a permission level's integer id, set once at construction.
 */
namespace ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule
{
	public class PermissionLevelCriteria
    {
        public PermissionLevelCriteria(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
