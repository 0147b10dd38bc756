/*
 * Export row for a domain group that adds display and login names and member strings to the base
 * grid row fields.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
	public class DomainGroupExcelRow : DataGridRow
    {
        public string DisplayName { get; set; }
        public string LoginName { get; set; }

        public List<string> Members { get; set; }
     
    }
}
