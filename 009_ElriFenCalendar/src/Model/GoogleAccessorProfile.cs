/*
 * Holds settings for a Google calendar accessor: credentials, calendar ID, service and user
 * accounts, a P12Key reference, and site and web IDs. ViewFieldsWithTypeInfo builds field metadata
 * from ViewFields with no remote call and rebuilds it whenever the cached list stops matching
 * ViewFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class GoogleAccessorProfile : CalendarAccessorProfileBase
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Google calendar accessed with, if null, access to primary calendar
        /// </summary>
        public string CalendarId
        {
            get;
            set;
        }

        /// <summary>
        /// Client credentials requires a service account email address created on https://console.developers.google.com
        /// </summary>
        public string ServiceAccount
        {
            get;
            set;
        }

        /// <summary>
        /// Client credentials require a user account email address
        /// </summary>
        public string UserAccount
        {
            get;
            set;
        }

        /// <summary>
        /// Client credentials require a private key associated with a service account created on https://console.developers.google.com
        /// </summary>
        public P12Key PrivateKey
        {
            get;
            set;
        }

        /// <summary>
        /// Site including current calendar web part
        /// </summary>
        public Guid SiteId
        {
            get;
            set;
        }

        /// <summary>
        /// Web including current calendar web part
        /// </summary>
        public Guid WebId
        {
            get;
            set;
        }

        /// <summary>
        /// Cache for ViewFieldsWithTypeInfo, checked against ViewFields on each read.
        /// </summary>
        List<FieldInfo> viewFieldsWithTypeInfo;

        [ScriptIgnore]
        [XmlIgnore]
        public override List<FieldInfo> ViewFieldsWithTypeInfo
        {
            get
            {
                try
                {
                    // Rebuilds when nothing is cached, when a cached name has left ViewFields, or
                    // when the counts differ. The built list omits the title, start and end
                    // columns, so if ViewFields holds any of them the counts never match and the
                    // list is rebuilt on every read.
                    if (viewFieldsWithTypeInfo == null || viewFieldsWithTypeInfo.Exists(v => !this.ViewFields.Contains(v.InternalName)) || viewFieldsWithTypeInfo.Count != this.ViewFields.Count)
                    {
                        viewFieldsWithTypeInfo = new List<FieldInfo>();
                        // Each remaining name gets a type from GetNewTypeFrinSource and a display
                        // name from ReturnViewFieldsName.
                        viewFieldsWithTypeInfo = ViewFields.Where(v => v != TitleColumnName && v != StartDateColumnName && v != EndDateColumnName)
                                                            .Select(v => new FieldInfo()
                                                            {
                                                                InternalName = v,
                                                                TypeAsString = GetNewTypeFrinSource(v),
                                                                DisplayName = ReturnViewFieldsName(v)
                                                            }).ToList();

                    }
                    // Runs on every read, rebuilt or not. The all-day column's entry, if present,
                    // is set to type "Mapping" with display name "All Day Event". An empty
                    // IsAllDayColumnName skips this, and any exception is swallowed, returning the
                    // list as it stands.
                    if ("" != IsAllDayColumnName && viewFieldsWithTypeInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName) != null)
                    {
                        var fieldinfo = viewFieldsWithTypeInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName);
                        fieldinfo.DisplayName = "All Day Event";
                        fieldinfo.TypeAsString = "Mapping";
                    }
                }
                catch (Exception) { }
                return viewFieldsWithTypeInfo;
            }
        }

        /// <summary>
        /// Exact, case-sensitive mapping: "Subject" becomes "Mapping", "AllDayEvent" and
        /// "Recurrence" keep their names as types, and anything else is "Text".
        /// </summary>
        private string GetNewTypeFrinSource(string sourceName)
        {
            switch (sourceName)
            {
                case ("AllDayEvent"):
                    return "AllDayEvent";
                case ("Recurrence"):
                    return "Recurrence";
                case ("Subject"):
                    return "Mapping";
                default:
                    return "Text";
            }
        }
    }
}
