/*
 * Exposes six localized strings as static properties. Each property, on every read, passes its key
 * to GetText. GetText wraps the key as a $Resources expression and resolves it in the resource
 * file named by fileName, in the current UI culture.
 */
using System;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Globalization;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.BatchEdit.Resource
{
    public class PRIBENIXClassifierAutoCompleteUI
    {
        private static readonly string ResourceFormat = "$Resources:{0}";
        private static string fileName = "PRIBENIXClassifierAutoCompleteUI";

        /// <summary>
        /// This is read afresh on every lookup, so the language follows the thread's UI culture at
        /// the moment of the call; for example, en-US gives LCID 1033.
        /// </summary>
        private static uint cid
        {
            get
            {
                return (uint)CultureInfo.CurrentUICulture.LCID;
            }
        }

        private static string GetText(string resourceKey, uint cid)
        {
            // For example, the key Cancel becomes "$Resources:Cancel", which is looked up in the
            // file named by fileName for the given language id.
            return SPUtility.GetLocalizedString(String.Format(ResourceFormat, resourceKey), fileName, cid);
        }

        public static string Cancel
        {
            get
            {
                return GetText("Cancel", cid);
            }
        }
        public static string FieldsSettingDescription
        {
            get
            {
                return GetText("FieldsSettingDescription", cid);
            }
        }
        public static string FieldsSettingTitle
        {
            get
            {
                return GetText("FieldsSettingTitle", cid);
            }
        }
        public static string Save
        {
            get
            {
                return GetText("Save", cid);
            }
        }
        public static string SaveSuccessful
        {
            get
            {
                return GetText("SaveSuccessful", cid);
            }
        }
        public static string SelectAll
        {
            get
            {
                return GetText("SelectAll", cid);
            }
        }
    }
}
