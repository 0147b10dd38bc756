/*
 * Defines two values, All and Any, with no further logic.
 */
namespace ElriFen.ListManagement.AdvancedFilter.Model
{
    public enum MatchTypes
    {
        All, Any
    }
}
