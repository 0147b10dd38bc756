/*
 * Describes an accessor backed by a Business Data Connectivity external content type, identified
 * by ID, name, namespace and identifier. On the first read of ViewFieldsWithTypeInfo, with name
 * and namespace set, it opens the current site and looks up the entity in the farm's metadata
 * catalog. It keeps the ReadList finder-view fields that appear in ViewFields, maps their .NET
 * type names to field type strings and reorders them by ViewFields. The result is cached for later
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.BusinessData.MetadataModel;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.BusinessData.SharedService;
using System.Web.Script.Serialization;
using ElriFen.Calendar.DataAccess;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class ECTAccessorProfile : CalendarAccessorProfileBase
    {
        public long ExternalContentTypeId
        {
            get;
            set;
        }

        public string ExternalContentTypeName
        {
            get;
            set;
        }

        public string ExternalContentTypeNamespace
        {
            get;
            set;
        }

        public string ExternalContentTypeIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Cache for ViewFieldsWithTypeInfo; null means not yet built, and nothing here sets it
        /// back to null.
        /// </summary>
        List<FieldInfo> viewFieldsWithTypeInfo;

        [ScriptIgnore]
        [XmlIgnore]
        public override List<FieldInfo> ViewFieldsWithTypeInfo
        {
            get
            {
                // Builds only when name and namespace are set and nothing is cached. Otherwise it
                // returns the cache, which stays null while the name or namespace is missing.
                if (!string.IsNullOrEmpty(this.ExternalContentTypeName) && !string.IsNullOrEmpty(this.ExternalContentTypeNamespace) && viewFieldsWithTypeInfo == null)
                {
                    // Both usings dispose their objects. The scope makes SPServiceContext.Current
                    // refer to this site's context for the catalog lookup.
                    using (SPSite site = new SPSite(SPContext.Current.Site.ID))
                    {
                        using (new SPServiceContextScope(SPServiceContext.GetContext(site)))
                        {
                            // Any exception is swallowed. A failure before the list is created
                            // leaves the cache null, so the next read retries; a later failure
                            // leaves the partly filled list cached, and it is not rebuilt.
                            try
                            {
                                BdcService service = SPFarm.Local.Services.GetValue<BdcService>(string.Empty);
                                IEntity m_Entity = service.GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(this.ExternalContentTypeNamespace, this.ExternalContentTypeName);
                                var m_LobSystemInstance = m_Entity.GetLobSystem().GetLobSystemInstances()[0];
                                // These are the fields of the ReadList finder view; each one's
                                // type descriptor name is matched against ViewFields.
                                var identifier = m_Entity.GetFinderView(ECTOperations.ECTOperations_ReadList).Fields;
                                viewFieldsWithTypeInfo = new List<FieldInfo>();
                                List<FieldInfo> TempFieldsInfo = new List<FieldInfo>();
                                foreach (IField field in identifier)
                                {
                                    var fieldName = field.TypeDescriptor.Name;
                                    var type = ConvertToCompatibleSPType(field.TypeDescriptor.TypeName.ToLower());
                                    // Keeps fields named in ViewFields other than the title, start
                                    // and end columns. The all-day column gets type "Mapping" and
                                    // display name "All Day Event"; the others get the converted
                                    // type and their own name.
                                    if (ViewFields.Contains(fieldName) && fieldName != TitleColumnName && fieldName != StartDateColumnName && fieldName != EndDateColumnName)
                                    {
                                        if (fieldName==IsAllDayColumnName)
                                        {
                                            viewFieldsWithTypeInfo.Add(new FieldInfo()
                                            {
                                                InternalName = fieldName,
                                                TypeAsString = "Mapping",
                                                DisplayName = "All Day Event"
                                            });
                                        }
                                        else
                                        {
                                            viewFieldsWithTypeInfo.Add(new FieldInfo()
                                            {
                                                InternalName = fieldName,
                                                TypeAsString = type,
                                                DisplayName = fieldName
                                            });
                                        }
                                        
                                    }
                                }

                                // Fields are collected in finder-view order, then copied out so
                                // the cache can be refilled in ViewFields order.
                                TempFieldsInfo.AddRange(viewFieldsWithTypeInfo);
                                viewFieldsWithTypeInfo.Clear();

                                viewFieldsWithTypeInfo.AddRange(MakeSequenceByViewField(ViewFields, TempFieldsInfo));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                return viewFieldsWithTypeInfo;
            }
        }

        /// <summary>
        /// filter view fields in shared service ect which from the MakeSequenceByViewField() domain into calendar profile
        /// that from source ect
        /// </summary>
        private List<FieldInfo> MakeSequenceByViewField(List<string> ViewFields, List<FieldInfo> ViewFieldsInfo)
        {
            // Walks ViewFields in order, skipping title, start and end, and adds the entry whose
            // internal name matches. SingleOrDefault throws if two entries share a name, and the
            // caller's catch absorbs that.
            List<FieldInfo> TempFieldsInfo = new List<FieldInfo>();
            foreach (var name in ViewFields)
            {
                if (name != TitleColumnName && name != StartDateColumnName && name != EndDateColumnName)
                {
                    var sigalField = ViewFieldsInfo.SingleOrDefault(p => p.InternalName == name);
                    if (sigalField != null)
                    {
                        TempFieldsInfo.Add(sigalField);
                    }
                    else
                    {
                        // A name with no match is replaced by the all-day "Mapping" entry, if one
                        // exists and is not yet in the result.
                        sigalField = ViewFieldsInfo.SingleOrDefault(p => p.InternalName == IsAllDayColumnName && p.TypeAsString == "Mapping");
                        if (sigalField != null && !TempFieldsInfo.Contains(sigalField))
                        {
                            TempFieldsInfo.Add(sigalField);
                        }
                    }
                }

            }
            return TempFieldsInfo;
        }

        /// <summary>
        /// Maps a lower-cased .NET type name by substring test, checking string, date-time, numeric
        /// and boolean in that order; anything else stays "Text". For example, "system.int64" gives
        /// "Number".
        /// </summary>
        string ConvertToCompatibleSPType(string f1)
        {
            string type = "Text";

            if (f1.Contains("system.string"))
            {
                type = "Text";
            }
            else if (f1.Contains("system.datetime"))
            {
                type = "DateTime";
            }
            else if (f1.Contains("system.int32") || f1.Contains("system.int64") || f1.Contains("system.single") || f1.Contains("system.double") ||
                f1.Contains("system.byte") || f1.Contains("system.int16") || f1.Contains("system.decimal"))
            {
                type = "Number";
            }
            else if (f1.Contains("system.boolean"))
            {
                type = "Boolean";
            }

            return type;
        }
    }
}
