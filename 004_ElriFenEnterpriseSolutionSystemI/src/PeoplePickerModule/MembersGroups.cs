/*
 * Groups a user belongs to, sorted into three lists by source; returned by GetGroupsFromUser.
 */
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule
{
    public class MembersGroups
    {
        public IList<PeoplePickerEntry> FormGroups { get; set; }    //ADSI login group
        public IList<PeoplePickerEntry> DomainGroups { get; set; } //AD group
        public IList<PeoplePickerEntry> SharePointGroups { get; set; } //SharePoint Group
    }
}
