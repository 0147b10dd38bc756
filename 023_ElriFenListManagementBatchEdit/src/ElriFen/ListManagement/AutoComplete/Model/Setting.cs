/*
 * Holds the internal names of the columns that have autocomplete switched on, and stores them as
 * XML in the property bag of the list's root folder. Both loading and saving go through
 * SecurityUtility.RunWithSiteAdminPrivileges, which hands the list to the delegate.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.Core.Xml;
using ElriFen.SharePoint.Security;
using Microsoft.SharePoint.Security;

namespace ElriFen.ListManagement.AutoComplete.Model
{
    public class Setting
    {
        private List<string> fields;
        public List<string> Fields
        {
            get
            {
                // Created on first read, so callers can AddRange on a new Setting without checking
                // for null.
                if (fields == null)
                {
                    fields = new List<string>();
                }
                return fields;
            }
            set
            {
                fields = value;
            }
        }
    }

    class SettingHelper
    {
        private static readonly string AutoCompleteSettingKey = "SPBClassifier_AutoComplete_Setting";

        /// <summary>
        /// Returns null when the root folder has no property under the key.
        /// </summary>
        public static Setting LoadSetting(SPList list)
        {
            Setting setting = null;
            SecurityUtility.RunWithSiteAdminPrivileges(list, delegate(SPList spList)
            {
                if (spList.RootFolder.Properties.ContainsKey(AutoCompleteSettingKey))
                {
                    string xmlSetting = spList.RootFolder.Properties[AutoCompleteSettingKey].ToString();
                    try
                    {
                        setting = XmlSerializerT.Deserialize<Setting>(xmlSetting);
                    }
                    catch
                    {
                        // Runs when the stored XML is not a serialized Setting: it is read as a
                        // bare list of names and wrapped, and a failure at this step is not caught
                        // here.
                        var fields = XmlSerializerT.Deserialize<List<string>>(xmlSetting);
                        setting = new Setting { Fields = fields };
                    }
                }
            });
            return setting;
        }

        public static void SaveSetting(SPList list, Setting setting)
        {
            SecurityUtility.RunWithSiteAdminPrivileges(list, delegate(SPList spList)
            {
                // A null setting writes nothing.
                if (setting != null)
                {
                    // Unsafe updates are allowed only around the root folder update and are
                    // switched off again straight after it.
                    spList.ParentWeb.AllowUnsafeUpdates = true;
                    spList.RootFolder.Properties[AutoCompleteSettingKey] = XmlSerializerT.Serialize<Setting>(setting);
                    spList.RootFolder.Update();
                    spList.ParentWeb.AllowUnsafeUpdates = false;
                }
            });
        }
    }
}
