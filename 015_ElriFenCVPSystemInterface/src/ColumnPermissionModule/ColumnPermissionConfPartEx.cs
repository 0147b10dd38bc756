/*
 * Mutable holder for one column permission part: its Id and Name, the list of grants it carries,
 * and which people it includes or excludes. It is the input to SaveColumnPermissionConfPart in
 * IColumnPermissionManager.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ElriFen.PermissionBoost.Settings;

namespace ElriFen.CVP.SystemInterface.ColumnPermissionModule
{
    /// <summary>
    /// 对AddColumnPermissionConfPart中参数进行了封装
    /// </summary>
    public class ColumnPermissionConfPartEx
    {
        public ColumnPermissionConfPartEx()
        {
            // A new part starts enabled unless the caller clears the flag.
            this.Enabled = true;
        }

        public List<ColumnPermissionGrantPart> PermissionGrants { get; set; }
        public virtual Guid Id { get; set; }
        public virtual String Name { get; set; }
        public bool Enabled { get; set; }
        public bool EnableExcludePeople
        {
            get;
            set;
        }
        public PeopleSelectionSetting IncludePeoples { get; set; }
        public PeopleSelectionSetting ExcludePeoples { get; set; }
    }
}
