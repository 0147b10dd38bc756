using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Profile for a mail server calendar reached through Exchange Web Services.
    /// </summary>
    [Serializable]
    public class ExchangeAccessorProfile : CalendarAccessorProfileBase
    {
        /// <summary>
        /// Exchange server version
        /// </summary>
        public ExchangeVersion Version { get; set; }

        /// <summary>
        /// TimeZone that used to access mailbox server
        /// </summary>
        public string TimeZone
        {
            get;
            set;
        }


        /// <summary>
        /// Url of Exchange Server web service. This is necessary if user membership is used when authenticating to the to Exchange Server.
        /// </summary>
        public string ServiceUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Starts true, so new profiles use the logged-in identity until set otherwise.
        /// </summary>
        private bool userDefaultCredentias = true;
        /// <summary>
        /// If AD integrated authentication is used
        /// </summary>
        public bool UseDefaultCredentials
        {
            get
            {
                return userDefaultCredentias;
            }
            set
            {
                userDefaultCredentias = value;
            }
        }

        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// If use OAuth when authenticating to the Exchange Sever. This can be both Microsoft Exchange Server or live.com online
        /// </summary>
        public bool UseOauth
        {
            get;
            set;
        }

        /// <summary>
        /// Tenant ID. Only required when authenticating for live.com online
        /// </summary>
        public string TenantId
        {
            get;
            set;
        }

        /// <summary>
        /// MailBox that used to access impersonated by current login user
        /// </summary>
        public string MailBox
        {
            get;
            set;
        }

        public string DomainName { get; set; }

        /// <summary>
        /// Show the event location in event tile.
        /// </summary>
        public Boolean ShowLocationInEventBar { get; set; }

        /// <summary>
        /// Show the event organizer in event title
        /// </summary>
        public Boolean ShowOrganizerInEventBar { get; set; }

        /// <summary>
        /// Built once on first read; changes to ViewFields afterwards are not reflected.
        /// </summary>
        List<FieldInfo> viewFieldsWithTypeInfo;

        [ScriptIgnore]
        [XmlIgnore]
        public override List<FieldInfo> ViewFieldsWithTypeInfo
        {
            get
            {
                if (viewFieldsWithTypeInfo == null)
                {
                    try
                    {
                        viewFieldsWithTypeInfo = new List<FieldInfo>();
                        // Types and display names come from base class helpers; the title, start
                        // and end fields are left out.
                        viewFieldsWithTypeInfo = ViewFields.Where(v => v != TitleColumnName && v != StartDateColumnName && v != EndDateColumnName)
                                                                    .Select(v => new FieldInfo()
                                                                    {
                                                                        InternalName = v,
                                                                        TypeAsString = GetNewTypeFrinSource(v),
                                                                        DisplayName = ReturnViewFieldsName(v)
                                                                    }).ToList();
                        // Relabels the all-day field as "Mapping"; SingleOrDefault throws if it
                        // appears twice, and the catch then keeps the list built so far.
                        if (""!=IsAllDayColumnName &&  viewFieldsWithTypeInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName) != null)
                        {
                            var fieldinfo = viewFieldsWithTypeInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName);
                            fieldinfo.DisplayName = "All Day Event";
                            fieldinfo.TypeAsString = "Mapping";
                        }
                       
                    }
                    catch (Exception) { }
                }
                return viewFieldsWithTypeInfo;
            }
        }
    }


}
