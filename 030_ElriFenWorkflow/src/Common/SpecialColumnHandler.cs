/*
 * Resolves a fixed set of pseudo-columns, named by SpecialFieldType, that describe a list item's
 * list, web, forms, server time and current user. Static members work on names: they test whether
 * a string is one of these names, map each to a SharePoint field type, and build a string value
 * from an SPListItem and its parent list and web. An instance holds a list, content type and
 * keywords and builds picker items whose text comes from resources keyed "SPFieldType_" plus a
 * name. The advanced condition list places the Now and Today constants ahead of the list's
 * ordinary columns.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// Member names double as string keys: the name tests and the resource keys use them, so
    /// renaming a member changes both lookups.
    /// </summary>
    public enum SpecialFieldType
    {
        ListTitle,
        ListAbsoluteUrl,
        ListLink,
        WebTitle,
        WebAbsoluteUrl,
        WebLink,
        Today,
        Now,
        ItemDispUrl,
        ItemEditUrl,
        Me,
        Initiator,
        ItemID,
        InitiatorDisplayName,
        WorkflowStartTime,
        WorkflowStartDate
    }

    public class SpecialColumnHandler
    {
        /// <summary>
        /// Joined with a member name or a constant node name to form resource keys, e.g.
        /// SPFieldType_ListTitle.
        /// </summary>
        private static readonly string resourceKeyPrefix = "SPFieldType_";

        /// <summary>
        /// Case-sensitive, ordinal match against the member names: "ListTitle" gives true and
        /// "listtitle" false; null gives false, since string.Equals(null) returns false.
        /// </summary>
        public static bool IsSpecialField(string fieldName)
        {
            foreach (string item in Enum.GetNames(typeof(SpecialFieldType)))
            {
                if (item.Equals(fieldName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Me is the only member with no case, so it maps to Invalid, the same value
        /// GetSpecialColumnList treats as no filter.
        /// </summary>
        public static SPFieldType GetSpecialColumnType(SpecialFieldType special)
        {
            SPFieldType retFieldType = SPFieldType.Invalid;
            
            switch (special)
            {
                case SpecialFieldType.ListTitle:
                case SpecialFieldType.ListAbsoluteUrl:
                case SpecialFieldType.ListLink:
                case SpecialFieldType.WebTitle:
                case SpecialFieldType.WebAbsoluteUrl:
                case SpecialFieldType.WebLink:
                case SpecialFieldType.ItemDispUrl:
                case SpecialFieldType.ItemEditUrl:
                case SpecialFieldType.InitiatorDisplayName:
                    retFieldType = SPFieldType.Text;
                    break;
                case SpecialFieldType.Initiator:
                    retFieldType = SPFieldType.User;
                    break;
                case SpecialFieldType.ItemID:
                    retFieldType = SPFieldType.Integer;
                    break;
                case SpecialFieldType.Today:
                case SpecialFieldType.Now:
                case SpecialFieldType.WorkflowStartDate:
                case SpecialFieldType.WorkflowStartTime:
                    retFieldType = SPFieldType.DateTime;
                    break;
            }

            return retFieldType;
        }

        /// <summary>
        /// Tests the name against each supported member in turn and returns the first match's
        /// value. fieldName must not be null, because every test calls Equals on it.
        /// </summary>
        public static string GetSpecialFieldValue(SPListItem item, string fieldName)
        {
            SPList list = item.ParentList;
            
            if (fieldName.Equals(SpecialFieldType.ListTitle.ToString()))
            {
                return list.Title;
            }

            if (fieldName.Equals(SpecialFieldType.ListAbsoluteUrl.ToString()))
            {
                // Host part of the site URL plus the list's default view path, URL-path-encoded,
                // with a trailing space appended.
                return SPHttpUtility.UrlPathEncode(FieldUtility.GetHostUrl(list.ParentWeb.Site.Url) + list.DefaultViewUrl, false) + " ";
            }

            if (fieldName.Equals(SpecialFieldType.ListLink.ToString()))
            {
                // Reuses the ListAbsoluteUrl value, trailing space included, and wraps it as a
                // link titled with the list title.
                string url = GetSpecialFieldValue(item, SpecialFieldType.ListAbsoluteUrl.ToString());
                return FieldUtility.ConvertUrlToLink(url, list.Title);
            }

            if (fieldName.Equals(SpecialFieldType.WebTitle.ToString()))
            {
                return list.ParentWeb.Title;
            }

            if (fieldName.Equals(SpecialFieldType.WebAbsoluteUrl.ToString()))
            {
                return list.ParentWeb.Url + " ";
            }

            if (fieldName.Equals(SpecialFieldType.WebLink.ToString()))
            {
                // Same pattern as ListLink, using the web URL and web title.
                string url = GetSpecialFieldValue(item, SpecialFieldType.WebAbsoluteUrl.ToString());
                return FieldUtility.ConvertUrlToLink(url, list.ParentWeb.Title);
            }

            if (fieldName.Equals(SpecialFieldType.ItemDispUrl.ToString()))
            {
                // The result is host plus form path plus "?ID=" and the item ID; it is empty when
                // the web, site or form is missing.
                SPForm disForm = ListUtility.GetFormByType(list, PAGETYPE.PAGE_DISPLAYFORM);
                if (list.ParentWeb != null && list.ParentWeb.Site != null && disForm != null)
                {
                    string siteVirtualPath = list.ParentWeb.Site.ServerRelativeUrl;
                    string hostUrl = list.ParentWeb.Site.Url;
                    // For a site whose server-relative path is "/sites/a", removing that path from
                    // the site URL leaves scheme and host. At the root "/" the replace is skipped,
                    // because removing every "/" would mangle the URL.
                    if (!string.Equals(siteVirtualPath, "/"))
                    {
                        hostUrl = hostUrl.Replace(siteVirtualPath, string.Empty);
                    }
                    return string.Format("{0}{1}?ID={2}", hostUrl, disForm.ServerRelativeUrl, item.ID);
                }
                else
                {
                    return string.Empty;
                }
            }

            if (fieldName.Equals(SpecialFieldType.ItemEditUrl.ToString()))
            {
                // Same construction as the display URL, using the edit form.
                SPForm editForm = ListUtility.GetFormByType(list, PAGETYPE.PAGE_EDITFORM);
                if (list.ParentWeb != null && list.ParentWeb.Site != null && editForm != null)
                {
                    string siteVirtualPath = list.ParentWeb.Site.ServerRelativeUrl;
                    string hostUrl = list.ParentWeb.Site.Url;
                    if (!string.Equals(siteVirtualPath, "/"))
                    {
                        hostUrl = hostUrl.Replace(siteVirtualPath, string.Empty);
                    }
                    return string.Format("{0}{1}?ID={2}", hostUrl, editForm.ServerRelativeUrl, item.ID);
                }
                else
                {
                    return string.Empty;
                }
            }

            // Both values come from server time for the web: Now as the full date-time string and
            // Today as the short date string, each in the current culture's format.
            if (fieldName.Equals(SpecialFieldType.Now.ToString()) || fieldName.Equals(SpecialFieldType.Today.ToString()))
            {
                SPWeb spWeb = list.ParentWeb;
                DateTime serverNow = SPUtility.GetServerNow(spWeb);
                if (spWeb != null)
                {
                    if (fieldName.Equals(SpecialFieldType.Now.ToString()))
                    {
                        return serverNow.ToString();
                    }
                    else if (fieldName.Equals(SpecialFieldType.Today.ToString()))
                    {
                        return serverNow.ToShortDateString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }

            if (fieldName.Equals(SpecialFieldType.Me.ToString()))
            {
                // Name of the parent web's current user.
                SPUser user = list.ParentWeb.CurrentUser;
                return user.Name;
            }

            if (fieldName.Equals(SpecialFieldType.Initiator.ToString()))
            {
                return string.Empty;
            }

            // Any name not matched above yields an empty string.
            return string.Empty;
        }

        /// <summary>
        /// All three are set by the constructor. List supplies the typed DateTime label, and all
        /// three are passed to ColumnHandler for the advanced list.
        /// </summary>
        public SPList List
        {
            get;
            set;
        }

        public SPContentType ContentType
        {
            get;
            set;
        }

        public KeyWords KeyWords
        {
            get;
            set;
        }

        public SpecialColumnHandler(SPList list, SPContentType contentType, KeyWords keyWords)
        {
            List = list;
            ContentType = contentType;
            KeyWords = keyWords;
        }

        /// <summary>
        /// Invalid means no type filter, so every member except Me is returned.
        /// </summary>
        public List<PickerItem> GetSpecialColumnList(ElriFen.SharePoint.WebControls.PickerItemFormater format)
        {
            return GetSpecialColumnList(SPFieldType.Invalid, format);
        }

        /// <summary>
        /// Walks the members in declared order, skips Me, and keeps those whose field type equals
        /// fieldType. For example, DateTime yields Today, Now, WorkflowStartTime and
        /// WorkflowStartDate. Text is the localized resource and Value the raw member name, both
        /// passed through the formatter.
        /// </summary>
        public List<PickerItem> GetSpecialColumnList(SPFieldType fieldType, ElriFen.SharePoint.WebControls.PickerItemFormater format)
        {
            List<PickerItem> collection = new List<PickerItem>();

            PickerItem item = null;

            // A null formatter is replaced by one built from an empty string, so the format calls
            // below can run.
            if (format == null)
            {
                format = new PickerItemFormater("");
            }

            Array allTypes = Enum.GetValues(typeof(SpecialFieldType));

            foreach (SpecialFieldType type in allTypes)
            {
                if (type != SpecialFieldType.Me)
                {
                    if (fieldType == SPFieldType.Invalid || GetSpecialColumnType(type).Equals(fieldType))
                    {
                        item = new SpecialPickerItem();
                        item.Text = format.FormatText(ProjectGlobal.ResourceManager.Core.GetText(resourceKeyPrefix + type.ToString()));
                        item.Value = format.FormatValue(type.ToString());
                        collection.Add(item);
                    }
                }
            }

            return collection;
        }
        
        /// <summary>
        /// The Now and Today constants come first, followed by ColumnHandler's columns for List and
        /// ContentType; the formatter is built from an empty string and KeyWords.
        /// </summary>
        public List<PickerItem> GetAdvancedConditionColumnList()
        {
            List<PickerItem> collection = GetAdvanceSpecialColumnList(new ColumnPickerItemFormater("", KeyWords));
            ColumnHandler columnHandler = new ColumnHandler(List, ContentType, KeyWords);
            collection.AddRange(columnHandler.GetColumnList());
            return collection;
        }

        /// <summary>
        /// Builds two entries, Now then Today; format must not be null. Each label strips leading
        /// "{" and trailing "}" from the resource text and adds the typed DateTime name, so
        /// resource "{X}" with typed name T gives "X (T)".
        /// </summary>
        public List<PickerItem> GetAdvanceSpecialColumnList(ElriFen.SharePoint.WebControls.PickerItemFormater format)
        {
            List<PickerItem> collection = new List<PickerItem>();
            PickerItem item = new SpecialPickerItem();
            
            string textFormat = "{0} ({1})";

            string nowConstantDisplayName = ProjectGlobal.ResourceManager.Core.GetText(resourceKeyPrefix + NowNode.ConstantNodeName).TrimStart(new char[] { '{' });
            string nowConstant = string.Format(textFormat, nowConstantDisplayName.TrimEnd(new char[] { '}' }), FieldNode.GetFieldTypedDisplayName(List, SPFieldType.DateTime));
            item.Text = format.FormatText(nowConstant);
            item.Value = format.FormatValue(NowNode.ConstantNodeName);
            collection.Add(item);


            string todayConstantDisplayName = ProjectGlobal.ResourceManager.Core.GetText(resourceKeyPrefix + TodayNode.ConstantNodeName).TrimStart(new char[] { '{' });
            string todayConstant = string.Format(textFormat, todayConstantDisplayName.TrimEnd(new char[] { '}' }), FieldNode.GetFieldTypedDisplayName(List, SPFieldType.DateTime));
            // A fresh item is needed here; reusing the first object would overwrite the Now entry
            // already added to the list.
            item = new SpecialPickerItem();
            item.Text = format.FormatText(todayConstant);
            item.Value = format.FormatValue(TodayNode.ConstantNodeName);
            collection.Add(item);

            
            return collection;
        }
    }
}
