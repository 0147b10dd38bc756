/*
 * Serializable top-level calendar settings: author, creation time, a permission profile, basic
 * settings and the list of accessor profiles, with each object member starting non-null.
 * ViewFieldsWithTypeInfo merges field metadata across the accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class CalendarProfile
    {

        public CalendarProfile()
        {
        }

        private BasicSettingProfile basicSetting = new BasicSettingProfile();
        private PermissionProfile premission = new PermissionProfile();
        private List<CalendarAccessorProfileBase> accessorProfiles = new List<CalendarAccessorProfileBase>();

        public String Author { get; set; }
        public DateTime Created { get; set; }
        public PermissionProfile Permission
        {
            get { return this.premission; }
            set { this.premission = value; }
        }
        public BasicSettingProfile BasicSetting
        {
            get { return this.basicSetting; }
            set { this.basicSetting = value; }
        }
        public List<CalendarAccessorProfileBase> AccessorProfiles
        {
            get { return this.accessorProfiles; }
            set { this.accessorProfiles = value; }
        }

        /// <summary>
        /// Excluded from XML and JavaScriptSerializer output and recomputed on every read. It takes
        /// the accessors returned by GetAvailableCalendarAccessorProfiles, keeps the enabled ones,
        /// flattens their field lists and drops null entries. It then removes duplicates whose
        /// display name and type string match ignoring case, compared through ToLower.
        /// </summary>
        [XmlIgnore]
        [ScriptIgnore]
        public List<FieldInfo> ViewFieldsWithTypeInfo
        {
            get
            {
                return accessorProfiles
                           .GetAvailableCalendarAccessorProfiles()
                           .Where(a => a.Enabled)
                           .SelectMany(a => a.ViewFieldsWithTypeInfo)
                           .Where(a => a != null)
                           .Distinct(new LambdaComparer<FieldInfo>((f1, f2) => f1.DisplayName.ToLower() == f2.DisplayName.ToLower() && f1.TypeAsString.ToLower() == f2.TypeAsString.ToLower())).ToList();
            }
        }
    }
}
