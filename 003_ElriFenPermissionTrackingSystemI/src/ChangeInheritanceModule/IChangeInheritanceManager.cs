/*
 * Contract for changing permission inheritance on a set of selected items, returning an integer.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule
{
    public interface IChangeInheritanceManager
    {
        int ChangeInheritance(IEnumerable<object> selectItems, bool bBreak, string sid);
    }
}
