/*
 * Static helpers for list forms and for the metadata edit configuration, a list of
 * MetadataEditModel of which only the first entry is consulted. The save methods serialize a
 * one-element list to XML under elevated privileges into either the list root folder's property
 * bag or the web's. GetMetadataEditSetting caches per list in HttpContext.Items. When parsing
 * fails, it repairs backslash escapes with EscapeSettingXml, and it climbs the web hierarchy when
 * the list has nothing or asks to inherit. GetMetadataListSetting picks single boolean flags out
 * of that first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using System.Security.Permissions;
using Microsoft.SharePoint.Administration;
using ElriFen.ListManagement.BatchEdit.Model;
using System.Web;
using System.Xml.Serialization;
using Microsoft.Office.DocumentManagement.DocumentSets;
using Microsoft.Office.Policy.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.Util.Xml;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    public static class CustomListUtility
    {
        /// <summary>
        /// The loop never stops early, so with several forms of one type the last match wins.
        /// Returns null when none match.
        /// </summary>
        public static SPForm GetFormByType(SPList list, PAGETYPE pageType)
        {
            SPForm form = null;
            foreach (SPForm listForm in list.Forms)
            {
                if (listForm.Type == pageType)
                {
                    form = listForm;
                }
            }

            return form;
        }

        /// <summary>
        /// Wraps the model in a one-element list because readers take element 0. Any exception is
        /// swallowed and reported as false.
        /// </summary>
        public static bool SaveMetadataEidtSet(MetadataEditModel me, SPList list)
        {
            bool blSave = false;

            try
            {
                List<MetadataEditModel> metadataEditSets = new List<MetadataEditModel>();
                metadataEditSets.Add(me);

                SecurityUtility.RunWithElevatedPrivileges(list, (delegateList) =>
                {
                    // Unsafe updates are switched on only around the property write and the root
                    // folder update.
                    delegateList.ParentWeb.AllowUnsafeUpdates = true;
                    delegateList.RootFolder.Properties[ProjectGlobal.MetadaEditKeySetting] = XmlSerializerT<List<MetadataEditModel>>.Serialize(metadataEditSets);
                    delegateList.RootFolder.Update();
                    delegateList.ParentWeb.AllowUnsafeUpdates = false;
                });

                blSave = true;
            }
            catch
            {
                blSave = false;
            }
            return blSave;
        }

        /// <summary>
        /// Web-level counterpart that stores the same one-element list in the web property bag.
        /// Unlike the list version, exceptions reach the caller.
        /// </summary>
        public static void SaveMetadataEditSetToWeb(MetadataEditModel me, SPWeb web)
        {
            List<MetadataEditModel> metadataEditSets = new List<MetadataEditModel>();
            metadataEditSets.Add(me);

            SecurityUtility.RunWithElevatedPrivileges(web, (delegateWeb) =>
            {
                delegateWeb.AllowUnsafeUpdates = true;
                delegateWeb.Properties[ProjectGlobal.MetadataEditSettingWebKey] = XmlSerializerT<List<MetadataEditModel>>.Serialize(metadataEditSets);
                delegateWeb.Properties.Update();
                delegateWeb.AllowUnsafeUpdates = false;
            });
        }

        public static List<MetadataEditModel> GetMetadataEditSetting(SPList list)
        {
            // Per-list cache key, so a non-null result is resolved once per request and callers
            // share that instance. A null result is not found by the check below and is recomputed
            // on each call.
            string HTTPITEMKEY = "SydaRel_BPE_ListSettingKey" + list.ID.ToString();
            if (HttpContext.Current != null && HttpContext.Current.Items[HTTPITEMKEY] != null)
            {
                return HttpContext.Current.Items[HTTPITEMKEY] as List<MetadataEditModel>;
            }

            List<MetadataEditModel> metadataEditSets = null;
            if (list.RootFolder.Properties.ContainsKey(ProjectGlobal.MetadaEditKeySetting))
            {
                string strSetting = list.RootFolder.Properties[ProjectGlobal.MetadaEditKeySetting].ToString();
                if (!String.IsNullOrEmpty(strSetting))
                {
                    try
                    {
                        // On a parse failure the text goes through EscapeSettingXml and is parsed
                        // once more. A second failure propagates to the caller.
                        metadataEditSets = XmlSerializerT<List<MetadataEditModel>>.Deserialize(strSetting);
                    }
                    catch
                    {
                        strSetting = EscapeSettingXml(strSetting);
                        metadataEditSets = XmlSerializerT<List<MetadataEditModel>>.Deserialize(strSetting);
                    }
                }
            }

            // Falls back to the web chain when nothing is stored or the first entry is marked to
            // inherit. An empty stored list is not null, so it is kept as the list's own value.
            if (metadataEditSets == null || (metadataEditSets.Count > 0 && metadataEditSets[0].IsInherite))
            {
                metadataEditSets = GetMetadataSettingFromWeb(list.ParentWeb);

                if (metadataEditSets != null && metadataEditSets.Count > 0)
                {
                    // Marks the result as coming from the web chain, not from the list.
                    metadataEditSets[0].IsInherite = true;
                }
            }

            if (HttpContext.Current != null)
            {
                HttpContext.Current.Items[HTTPITEMKEY] = metadataEditSets;
            }

            return metadataEditSets;
        }

        /// <summary>
        /// Climbs web by web: a web with no entries, or whose first entry inherits, defers to its
        /// parent until a concrete setting or the root web is reached. Example: a subsite stores
        /// nothing and its parent holds one model, so that model is returned with IsInherite set to
        /// true. At the root with nothing stored, the empty list comes back.
        /// </summary>
        public static List<MetadataEditModel> GetMetadataSettingFromWeb(SPWeb web)
        {
            var setting = GetSettingFromWeb(web);
            if (setting == null || setting.Count == 0 || setting[0].IsInherite)
            {
                if (!web.IsRootWeb)
                {
                    // The parent web object is disposed when this using block ends.
                    using (SPWeb parentWeb = web.ParentWeb)
                    {
                        SecurityUtility.RunWithAccountsChainPrivileges(parentWeb, delegateWeb =>
                        {
                            setting = GetMetadataSettingFromWeb(delegateWeb);
                        });
                    }
                }

                if (setting != null && setting.Count > 0)
                {
                    setting[0].IsInherite = true;
                }
            }

            return setting;
        }

        /// <summary>
        /// Maps each two-character backslash escape to the single character it denotes.
        /// </summary>
        private static readonly Dictionary<string, char> escapeStringDic = new Dictionary<string, char>()
        {
            {@"\t",'\t'},
            {@"\n",'\n'},
            {@"\r",'\r'},
            {@"\f",'\f'},
            {@"\b",'\b'},
            {@"\'",'\''},
            {@"\""",'\"'},
            {@"\\",'\\'},
            {@"\0",'\0'},
            {@"\v",'\v'},
        };

        /// <summary>
        /// A single left-to-right pass collapses known backslash pairs, and unknown pairs and a
        /// trailing lone backslash are copied unchanged. Example: the four characters x\ty become
        /// x, tab, y. For \\n, the first pair becomes one backslash, then n is copied. The output
        /// is never longer than the input.
        /// </summary>
        public static string EscapeSettingXml(string source)
        {
            StringBuilder sbl = new StringBuilder(source.Length * 2);

            char c = '\0';
            for (int i = 0; i < source.Length; )
            {
                c = source[i];
                if (c == '\\' && i + 1 < source.Length)
                {
                    var key = c.ToString() + source[i + 1].ToString();
                    if (escapeStringDic.ContainsKey(key))
                    {
                        sbl.Append(escapeStringDic[key]);
                        i = i + 2;
                        continue;
                    }
                }
                sbl.Append(c);
                i++;
            }

            return sbl.ToString();
        }

        internal static bool GetMetadataListSetting(SPList list, string key)
        {
            bool settingValue = false;
            // Reads only the first model. Unrecognized keys give false.
            var settings = GetMetadataEditSetting(list);
            if (settings.Count > 0)
            {
                var setting = settings[0];
                switch (key)
                {
                    case "CheckInShow":
                        settingValue = setting.CheckInShow;
                        break;
                    case "ContainsAllRequired":
                        settingValue = setting.ContainsAllRequired;
                        break;
                    case "OnlyFillInEmpty":
                        settingValue = setting.OnlyFillInEmpty;
                        break;
                    case "SelectAllChecked":
                        settingValue = setting.SelectAllChecked;
                        break;
                    default:
                        break;
                }
            }
            else if (key == "SelectAllChecked")
            {
                settingValue = true;//before one setting model didn't contain select all setting, so add for default by select all
            }
            return settingValue;
        }

        /// <summary>
        /// Starts from an empty list, which is returned when the key is absent or its value is
        /// blank. Parsing uses the same escape-and-retry path as the list reader.
        /// </summary>
        private static List<MetadataEditModel> GetSettingFromWeb(SPWeb web)
        {
            List<MetadataEditModel> metaDataSettings=new List<MetadataEditModel>();

            string settingString = string.Empty;
            if (web.Properties.ContainsKey(ProjectGlobal.MetadataEditSettingWebKey))
            {
                settingString = web.Properties[ProjectGlobal.MetadataEditSettingWebKey];
            }

            if (!string.IsNullOrEmpty(settingString))
            {
                try
                {
                    metaDataSettings = XmlSerializerT<List<MetadataEditModel>>.Deserialize(settingString.ToString());
                }
                catch
                {
                    settingString = EscapeSettingXml(settingString);
                    metaDataSettings = XmlSerializerT<List<MetadataEditModel>>.Deserialize(settingString.ToString());
                }
            }

            return metaDataSettings;
        }
    }
}
