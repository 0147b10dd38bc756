/*
 * Outcome of an account permission search: the results, the account name, a ResultType and
 * exception message text.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
	public class SearchAccountPermissionResult
    {
        public List<SearchAccountPermission> SearchAccountPermissions { get; set; }
        public string AccountName { get; set; }
        public ResultType ResultType { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
