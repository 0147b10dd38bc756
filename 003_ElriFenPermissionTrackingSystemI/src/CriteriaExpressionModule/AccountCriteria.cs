/*
 * Immutable criterion that names an account by login name and says whether it is a group. Both
 * values are fixed at construction.
 */
using ElriFen.PermissionTracking.SystemInterface;

namespace ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule
{
	public class AccountCriteria
    {
        public AccountCriteria(string loginName, bool isGroup)
        {
            LoginName = loginName;
            IsGroup = isGroup;
        }

        public string LoginName { get; private set; }

        public bool IsGroup { get; private set; }
    }
}
