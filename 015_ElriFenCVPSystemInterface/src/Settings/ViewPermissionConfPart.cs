using System;

namespace ElriFen.PermissionBoost.Settings
{
    /// <summary>
    /// One part of a view permission setting: the people it covers (less the excluded ones when
    /// EnableExcludePeople is set) and the views it grants or hides for them.
    /// </summary>
    public class ViewPermissionConfPart
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public PeopleSelectionSetting IncludePeoples { get; set; }

        public bool EnableExcludePeople { get; set; }

        public PeopleSelectionSetting ExcludePeoples { get; set; }

        public ViewPermissionGrantPart PermissionGrant { get; set; }

        /// <summary>The view its people land on, when EnableDefaultView is set.</summary>
        public bool EnableDefaultView { get; set; }

        public string DefaultViewTitle { get; set; }
    }
}
