/*
 * Settings for one view permission part, passed to SaveViewPermissionConfPart: a single grant, an
 * optional default view chosen by title, and the people included or excluded.
 */
using System;
using ElriFen.PermissionBoost.Settings;

namespace ElriFen.CVP.SystemInterface.ColumnPermissionModule
{
    public class ViewPermissionConfPartEx
    {
        /// <summary>
        /// Id and Name are public fields here, while the column part uses properties.
        /// </summary>
        public Guid Id;
        public String Name;

        public ViewPermissionConfPartEx()
        {
            // As with the column part, a new view part starts enabled.
            this.Enabled = true;
        }

        public bool Enabled { get; set; }

        public ViewPermissionGrantPart PermissionGrant { get; set; }
        public bool EnableDefaultView { get; set; }
        public string DefaultViewTitle { get; set; }

        public virtual PeopleSelectionSetting IncludePeoples
        {
            get;
            set;
        }

        public virtual PeopleSelectionSetting ExcludePeoples
        {
            get;
            set;
        }


        public virtual bool EnableExcludePeople
        {
            get;
            set;
        }
    }
}
