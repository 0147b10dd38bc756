/*
 * Provides shared helpers for a SharePoint permission add-on: product licensing setup, loading
 * stored permission settings for lists, resolving people from item fields and checking whether a
 * user is among them, running CAML queries built from expressions, and utilities for web controls,
 * scripts, XML, reflection and site enumeration. Permission settings are read either from a
 * workflow association's data or from property bags on the list root folder or parent web.
 * Old-format data is upgraded on read when its newer setting object is absent. Several lookups run
 * under elevated privileges and swallow exceptions, returning null, false or an empty result
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.WorkflowActions.WithKeyValues;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.License;
using ElriFen.PermissionBoost;
using ElriFen.Util;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Static-style holder of product constants and helper methods; it keeps no mutable state apart
    /// from the public static fields.
    /// </summary>
    class ProjectGlobal
    {
        /// <summary>
        /// Each of the three products has a feature ID, a product key and a purchase URL;
        /// GetLicenseUtility picks one of these triples by product type.
        /// </summary>
        public static readonly Guid  ItemPermissionFeatureId = new Guid("829E0C9F-2261-4f16-8392-22E0FD9C68F7"); //PermissionBoost_Permission_Workflow
        public static readonly string ItemPermissionProductKey = "ElriFen_PermissionBoost_Permission_Workflow";
        public static readonly string ItemPermissionBuyNowUrl = @"http://shop.example/permissionworkflowbuynow.html";

        public static readonly Guid  ColumnPermissionFeatureId = new Guid("1D27901A-6A24-42c2-A743-BC0CD187002C");//PermissionBoost_Permission_Column
        public static readonly string ColumnPermissionProductKey = "ElriFen_PermissionBoost_Permission_Column";
        public static readonly string ColumnPermissionBuyNowUrl = @"http://shop.example/columnpermissionbuynow.html";
        
        public static readonly Guid  PermissionBatchFeatureId = new Guid("5E57F1C3-07DD-42a9-9942-87B037AD97B7");// PermissionBoost_Permission_Batch
        public static readonly string PermissionBatchProductKey = "ElriFen_PermissionBoost_Permission_Batch";
        public static readonly string PermissionBatchBuyNowUrl = @"http://shop.example/batchpermissionbuynow.html";
        /// <summary>
        /// Used as the license project name for all three products, not only the column product.
        /// </summary>
        public static readonly string ProjectName = "ElriFen.PermissionBoost.ColumnViewPermission";

        /// <summary>
        /// Base ID used by GetItemPermissionSetting to find the permission workflow association on
        /// a list.
        /// </summary>
        public static readonly Guid PermissionWorkflowId = new Guid("3B20B9A3-1998-447a-BC9E-A578530DB05D");
        public static readonly string PermissionPartTypeKey = "parttype";

        private static readonly string voidScript = "javascript:void(0);"; 
        internal static string ContextMenuJS = "ContextMenu.js";

        public static readonly string ListKey = "list";
        /// <summary>
        /// Script text that clears the ASP.NET client callback post data and calls
        /// WebForm_InitCallback again, so later callbacks collect the form's current values.
        /// </summary>
        public static readonly string InitCallBack = "__theFormPostData = '';WebForm_InitCallback();";
        // The receivers are registered under the assembly the product is built into (ElriFen; the original shipped
        // "ElriFen.PermissionBoost, Version=1.0.0.2, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95").
        public static readonly string PermissionGrantAssemblyName = typeof(ProjectGlobal).Assembly.FullName;

        /// <summary>
        /// Read-only access to the "javascript:void(0);" href text, for links that should do
        /// nothing when clicked.
        /// </summary>
        internal static string VoidScript
        {
            get
            {
                return voidScript;
            }
        }

		/// <summary>
		/// Determines whether [is feature activated] [the specified site].
		/// </summary>
		/// <param name="site">The site.</param>
		/// <param name="featureId">The feature id.</param>
		/// <returns>
		/// 	<c>true</c> if [is feature activated] [the specified site]; otherwise, <c>false</c>.
		/// </returns>
        public static bool FeatureActivated(SPSite site, Guid featureId)
        {
            // Any exception while reading the site's feature collection is treated as "not
            // activated".
            bool activated = false;
            try
            {
                activated = site.Features[featureId] != null;
            }
            catch
            {
            }
            return activated;
        }

		/// <summary>
		/// Get the field from the specified list, with the given field name.
		/// </summary>
		/// <param name="list">The list include the field.</param>
		/// <param name="fieldInternalName">The field's internal name.</param>
		/// <returns>Return the target field, or null if the field is not found.</returns>
		internal static SPField GetFieldByInternalName(SPList list, string fieldInternalName)
        {
            SPField field = null;
            try
            {
                // A missing internal name makes the lookup throw; the empty catch turns any such
                // failure into a null result.
                field = list.Fields.GetFieldByInternalName(fieldInternalName);
            }
            catch (Exception)
            {
            }
            return field;
        }

		/// <summary>
		/// Gets the list form event properties.
		/// </summary>
		/// <param name="properties">The properties.</param>
		/// <returns></returns>
        public static SPList GetListFormEventProperties(SPItemEventProperties properties)
        {
            SPList list = null;
            // Prefers the item's own parent list; the fallback below covers events where no list
            // item is available.
            if (properties.ListItem != null && properties.ListItem.ParentList != null)
            {
                list = properties.ListItem.ParentList;
            }
            else
            {
                // The list is looked up by title in the web opened from the event properties; any
                // failure, such as an unknown title, leaves the result null.
                try
                {
                    //get item's web format
                    using (SPWeb itemWeb = properties.OpenWeb())
                    {
                        list = itemWeb.Lists[properties.ListTitle];
                    }
                }
                catch (Exception)
                {
                }
            }
            return list;
        }

		/// <summary>
		/// Redirects to access denied page.
		/// </summary>
        internal static void RedirectToAccessDeniedPage()
        {
            string accessDeniedUrl = "AccessDenied.aspx";
            // The current request URL is URL-encoded twice before it is passed as the Source query
            // parameter.
            string source = SPHttpUtility.UrlKeyValueEncode(SPHttpUtility.UrlKeyValueEncode(SPAlternateUrl.ContextUri.ToString()));
            SPUtility.Redirect(accessDeniedUrl, SPRedirectFlags.Trusted | SPRedirectFlags.UseSource, HttpContext.Current,
                string.Format("{0}={1}", "Source", source)); // UseSource is for while "Begin using Windows" button is clicked
        }

		/// <summary>
		/// Gets the license utility.
		/// </summary>
		/// <param name="web">The web.</param>
		/// <param name="productType">Type of the product.</param>
		/// <returns></returns>
        public static LicenseUtilityEx GetLicenseUtility(SPWeb web, PermissionProductType productType)
        {
            // The constructor receives the item-permission values, and they are assigned again
            // below; if productType matches none of the switch cases, the item-permission product
            // is what gets licensed.
            LicenseUtilityEx licenseUtility = new LicenseUtilityEx(web, ItemPermissionFeatureId,
                ProjectName, ItemPermissionProductKey, ItemPermissionBuyNowUrl, true);

            licenseUtility.ProjectName = ProjectName;
            licenseUtility.FeatureId = ItemPermissionFeatureId;
            licenseUtility.ProductKey = ItemPermissionProductKey;
            licenseUtility.ProductName = ProjectGlobalRes.ItemPermissionFeatureTitle;
            licenseUtility.BuyNowUrl = ItemPermissionBuyNowUrl;

            // Version and release date are fixed here for every product type; only the feature ID,
            // key, name and purchase URL vary by product.
            licenseUtility.ProductVersion = new Version("2.1.715.0");
            licenseUtility.MajorVersionReleaseDate = new DateTime(2010, 4, 2);
            switch (productType)
            {
                case PermissionProductType.ItemPermission:
                    licenseUtility.FeatureId = ItemPermissionFeatureId;
                    licenseUtility.ProductKey = ItemPermissionProductKey;
                    licenseUtility.ProductName = ProjectGlobalRes.ItemPermissionFeatureTitle;
                    licenseUtility.BuyNowUrl = ItemPermissionBuyNowUrl;
                    break;

                case PermissionProductType.ColumnViewPermission:
                    licenseUtility.FeatureId = ColumnPermissionFeatureId;
                    licenseUtility.ProductKey = ColumnPermissionProductKey;
                    licenseUtility.ProductName = ProjectGlobalRes.ColumnViewFeatureTitle;
                    licenseUtility.BuyNowUrl = ColumnPermissionBuyNowUrl;
                    break;

                case PermissionProductType.PermissionBatch:
                    licenseUtility.FeatureId = PermissionBatchFeatureId;
                    licenseUtility.ProductKey = PermissionBatchProductKey;
                    licenseUtility.ProductName = ProjectGlobalRes.PermissionBatchFeatureTitle;
                    licenseUtility.BuyNowUrl = PermissionBatchBuyNowUrl;
                    break;
            }

            // Set after the switch, so it applies to every product type.
            licenseUtility.RelatedToUserAmount = true;
            return licenseUtility;
        }

		/// <summary>
		/// Registers the CSS file.
		/// </summary>
		/// <param name="page">The page.</param>
        /// <param name="path">The path.</param>
        public static void RegisterCssFile(System.Web.UI.Page page, string path)
        {
            // Adds a stylesheet link to the page header; the page must have a server-side head
            // element, since page.Header is used directly.
            HtmlLink hlink = new HtmlLink();
            hlink.Attributes["type"] = "text/css";
            hlink.Attributes["rel"] = "stylesheet";
            hlink.Attributes["href"] = path;

            page.Header.Controls.Add(hlink);

        }

		/// <summary>
		/// Gets all user fields.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
        public static List<string> GetAllUserFields(SPList list)
        {
            List<string> userFields = new List<string>();
            string fieldName;
            // Collects the display titles (not internal names) of every person or group field,
            // each escaped by FieldUtility.EscapeFieldName, in field-collection order.
            foreach (SPField field in list.Fields)
            {
                if (field is SPFieldUser)
                {
                    fieldName = field.Title;
                    userFields.Add(FieldUtility.EscapeFieldName(fieldName));
                }
            }
            return userFields;
        }

		/// <summary>
		/// Gets the item permission setting.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
        public static PermissionSetting GetItemPermissionSetting(SPList list)
        {

            PermissionAssociationDataV1 associationData = null;
            // The setting lives in the association data of the workflow whose base ID is
            // PermissionWorkflowId; with no such association the result is null.
            SPWorkflowAssociation association = list.WorkflowAssociations.GetAssociationByBaseID(PermissionWorkflowId);
            if (association != null)
            {
                try
                {
                    // A deserialization failure is swallowed and treated the same as having no
                    // association.
                    associationData = PermissionAssociationDataV1.Deserialize(association.AssociationData);
                }
                catch (Exception)
                {
                    associationData = null;
                }
            }
            else
            {
                associationData = null;
            }
            PermissionSetting setting = null;
            if (associationData == null)
            {
                setting = null;
            }
            else if (associationData.PermissionSetting2 == null)
            {
                // Older data without PermissionSetting2 is converted on each call through
                // UpdateItemPermissionSetting; the converted setting is returned but not kept.
                setting = associationData.UpdateItemPermissionSetting();
            }
            else
            {
                setting = associationData.PermissionSetting2;
            }
            return setting;
        }

		/// <summary>
		/// Gets the column permission setting.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
        public static PermissionSetting GetColumnPermissionSetting(SPList list)
        {

            // Reads from the list or web property bags rather than from a workflow association;
            // the key selects the column setting record.
            PermissionAssociationDataV1 associationData = LoadAssociationData(list, PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_PERMISSION_SETTING);
            if (associationData != null)
            {
                if (associationData.PermissionSetting2 == null)
                {
                    // The converted setting is assigned to the freshly deserialized object and
                    // returned; nothing is written back to the property bag.
                    associationData.PermissionSetting2 = associationData.UpdateColumnPermissionSetting();
                    return associationData.PermissionSetting2;
                }
                else
                {
                    return associationData.PermissionSetting2;
                }
            }
            return null;
        }

		/// <summary>
		/// Gets the view permission setting.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
        public static PermissionSetting GetViewPermissionSetting(SPList list)
        {
            // Same lookup and upgrade as GetColumnPermissionSetting, but with the view-permission
            // key and UpdateViewPermissionSetting.
            PermissionAssociationDataV1 associationData = LoadAssociationData(list, PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_VIEW_PERMISSION_SETTING);
            if (associationData != null)
            {
                if (associationData.PermissionSetting2 == null)
                {
                    associationData.PermissionSetting2 = associationData.UpdateViewPermissionSetting();
                    return associationData.PermissionSetting2;
                }
                else
                {
                    return associationData.PermissionSetting2;
                }
            }
            return null;
        }

		/// <summary>
		/// Loads the association data.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <param name="key">The key.</param>
		/// <returns></returns>
        internal static PermissionAssociationDataV1 LoadAssociationData(SPList list, string key)
        {
            PermissionAssociationDataV1 associationData = null;
            // Runs elevated so that users without rights to read the property bags still get the
            // setting. Exceptions from Deserialize are not caught here.
            SecurityUtility.RunWithElevatedPrivileges(list, delegate(SPList privilegeList)
                {
                    // The list root folder property takes precedence. The web-level fallback key
                    // is the setting key with the list's ID appended, so one web can hold a
                    // separate entry for each list.
                    if (privilegeList.RootFolder.Properties.ContainsKey(key))
                    {
                        associationData = PermissionAssociationDataV1.Deserialize(privilegeList.RootFolder.Properties[key].ToString());
                    }
                    else if (privilegeList.ParentWeb.Properties[key + privilegeList.ID] != null)
                    {
                        associationData = PermissionAssociationDataV1.Deserialize(privilegeList.ParentWeb.Properties[key + privilegeList.ID].ToString());
                    }
                }
            );
            return associationData;
        }

		/// <summary>
		/// Gets the members from user fields.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="userFieldRecipientSetting">The user field recipient setting.</param>
		/// <returns></returns>
        internal static List<SPPrincipal> GetMembersFromUserFields(SPListItem item, UserFieldRecipientSetting userFieldRecipientSetting)
        {
            List<SPPrincipal> members = new List<SPPrincipal>();
            // Ordinary user fields are read with the caller's rights, and a failure on any field
            // propagates.
            if (!userFieldRecipientSetting.IsLookupedFields)
            {
                foreach (string userFieldName in userFieldRecipientSetting.UserFields)
                {
                    members.AddRange(PeopleUtility.GetPeoplesFromField(item, userFieldName));
                }
            }
            else
            {
                // Lookup-based user fields are read under elevated privileges. A field that throws
                // is skipped, so the result holds the people from the fields that could be read.
                SecurityUtility.RunWithElevatedPrivileges(item, delegate(SPListItem delegateItem)
                    {
                        foreach (string userFieldName in userFieldRecipientSetting.UserFields)
                        {
                            try
                            {
                                members.AddRange(PeopleUtility.GetPeoplesFromField(delegateItem, userFieldName));
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }

                );
            }

            return members;
        }

		/// <summary>
		/// Queries the items.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <param name="queryString">The query string.</param>
		/// <param name="folder">The folder.</param>
		/// <param name="isRecursively">if set to <c>true</c> [is recursively].</param>
		/// <returns></returns>
        internal static SPListItemCollection QueryItems(SPList list, string queryString, SPFolder folder, bool isRecursively)
        {
            // Builds a query that returns only the mandatory columns, because ViewFields is empty
            // and IncludeMandatoryColumns is set.
            SPQuery query = new SPQuery();
            query.IncludeMandatoryColumns = true;
            query.ViewFields = string.Empty;
            // A null query string becomes an empty query, which applies no filter and returns
            // every item in scope.
            if (queryString == null)
            {
                query.Query = string.Empty;
            }
            else
            {
                query.Query = queryString;
            }
            // A null folder queries from the list root.
            query.Folder = folder;
            if (isRecursively)
            {
                // Recursive scope also returns items inside subfolders; with an empty
                // ViewAttributes only the folder's direct contents are returned.
                query.ViewAttributes = "Scope=\"Recursive\"";
            }
            else
            {
                query.ViewAttributes = string.Empty;
            }
            return list.GetItems(query);
        }

		/// <summary>
		/// Gets the user.
		/// </summary>
		/// <param name="members">The members.</param>
		/// <param name="user">The user.</param>
		/// <returns></returns>
        internal static SPPrincipal GetUser(IList<SPPrincipal> members, SPUser user)
        {
            // Matches on principal ID only and returns the first match from the list, or null when
            // none has the user's ID.
            foreach (SPPrincipal principal in members)
            {
                if (principal.ID == user.ID)
                {
                    return principal;
                }
            }
            return null;
        }

        internal static void RemovePrincipals(IList<SPPrincipal> removeFrom, IEnumerable<SPPrincipal> principals)
        {
            // Each principal removes at most one occurrence from removeFrom, so duplicates in
            // removeFrom can remain.
            foreach (SPPrincipal principal in principals)
            {
                if (removeFrom.Contains(principal))
                {
                    removeFrom.Remove(principal);
                }
            }
        }

		/// <summary>
		/// Checks the condition.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="conditionString">The condition string.</param>
		/// <returns></returns>
        internal static bool CheckCondition(SPListItem item, string conditionString)
        {
            // An empty or null condition counts as satisfied. The Expression is built outside the
            // try, so parse errors from its constructor propagate to the caller.
            if (!string.IsNullOrEmpty(conditionString))
            {
                Expression expression = new Expression(item.ParentList, conditionString);
                try
                {
                    // Only a Boolean-typed expression can pass; any other result type, or a
                    // CalculationException, yields false.
                    if (expression.CalculateType() == SPFieldType.Boolean)
                    {
                        return Convert.ToBoolean(expression.Calculate(item));
                    }
                    return false;
                }
                catch (CalculationException)
                {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Gets the role definitions.
		/// </summary>
		/// <param name="web">The web.</param>
		/// <param name="roleNames">The role names.</param>
		/// <returns></returns>
        internal static List<SPRoleDefinition> GetRoleDefinitions(SPWeb web, IList<string>roleNames )
       { 
           List<SPRoleDefinition> roleDefinitions = new List<SPRoleDefinition>();
           SPRoleDefinition roleDefinition;
           // Names with no matching role definition are skipped, so the result may be shorter than
           // roleNames but keeps their order.
           foreach (string roleName in roleNames)
           {
               roleDefinition = ElriFen.SharePoint.PermissionUtility.GetRoleDefinitionByName(web, roleName);
               if (roleDefinition !=null)
               {
                   roleDefinitions.Add(roleDefinition);
               }
           }
           return roleDefinitions;
       }

		/// <summary>
		/// Gets the type of the permission type display.
		/// </summary>
		/// <param name="permissionType">Type of the permission.</param>
		/// <returns></returns>
        internal static string GetPermissionTypeDisplayName(PermissionSettingType permissionType)
        {
            string title = string.Empty;
            // Any setting type without its own case, including ones added later, maps to an empty
            // title.
            switch (permissionType)
            {
                case PermissionSettingType.ItemPermission:
                    title = ProjectGlobalRes.ItemPermission_DisplayName;
                    break;
                case PermissionSettingType.FormPermission:
                    title = ProjectGlobalRes.FormPermission_DisplayName;
                    break;
                case PermissionSettingType.ViewPermission:
                    title = ProjectGlobalRes.ViewPermission_DisplayName;
                    break;
                default:
                    title = string.Empty;
                    break;
            }
            return title;
        }

		/// <summary>
		/// Gets the list setting page URL.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
        internal static string GetListSettingPageUrl(SPList list)
        {
            string serverRelativeUrl = list.ParentWeb.ServerRelativeUrl;
            // At the root web the relative URL "/" is dropped so the result starts "/_layouts/..."
            // rather than "//_layouts/...". For a web at "/sites/hr" it is
            // "/sites/hr/_layouts/listedit.aspx?List=" followed by the encoded list ID.
            if (serverRelativeUrl.Equals("/"))
            {
                serverRelativeUrl = string.Empty;
            }
            return string.Format("{0}/_layouts/listedit.aspx?List={1}", serverRelativeUrl, HttpUtility.UrlEncode(list.ID.ToString()));
        }

		/// <summary>
		/// Containses the current user.
		/// </summary>
		/// <param name="web">The web.</param>
		/// <param name="user">The user.</param>
		/// <param name="principals">The principals.</param>
		/// <returns></returns>
        internal static bool ContainsCurrentUser(SPWeb web, SPUser user, IList<SPPrincipal> principals)
        {
            bool containsCurrentUser = false;
            WindowsIdentity windowsUserIdentity = null;
            // A null user yields false.
            if (user != null)
            {
                // The Windows identity is taken only when the user is the request's current user,
                // so domain-group entries can match only in that case.
                if (user.ID == web.CurrentUser.ID)
                {
                    windowsUserIdentity = WindowsIdentity.GetCurrent();
                }
                containsCurrentUser = ContainsUser(web, user, windowsUserIdentity, principals);
            }
            return containsCurrentUser;
        }

		/// <summary>
		/// Containses the user.
		/// </summary>
		/// <param name="web">The web.</param>
		/// <param name="user">The user.</param>
		/// <param name="identity">The identity.</param>
		/// <param name="principals">The principals.</param>
		/// <returns></returns>
        private static bool ContainsUser(SPWeb web, SPUser user, WindowsIdentity identity, IList<SPPrincipal> principals)
        {
            bool containsCurrentUser = false;
            IPrincipal principal = null;
            // Without an identity no WindowsPrincipal exists, and domain-group entries are skipped
            // rather than matched.
            if (identity != null)
            {
                principal = new WindowsPrincipal(identity);
            }
            if (user != null)
            {
                // Stops at the first match. Domain groups are tested by Windows role membership on
                // their login name, and plain users are tested by SharePoint ID.
                foreach (SPPrincipal filterPrincipal in principals)
                {
                    if (filterPrincipal is SPUser)
                    {
                        SPUser filterUser = filterPrincipal as SPUser;
                        if (filterUser.IsDomainGroup)
                        {
                            if (principal != null)
                            {
                                if (principal.IsInRole(filterUser.LoginName))
                                {
                                    containsCurrentUser = true;
                                    break;
                                }
                            }
                        }
                        else if (filterPrincipal.ID == user.ID)
                        {
                            containsCurrentUser = true;
                            break;
                        }
                    }
                    else if (filterPrincipal is SPGroup)
                    {
                        // The group is taken again from the user's web, since one found under
                        // elevated rights answers for the system account. SharePoint group
                        // membership is tested for the current user, not for the user passed in,
                        // so this branch answers only for the current user.
                        SPGroup filterSPGGroup = user.ParentWeb.SiteGroups.GetByID(filterPrincipal.ID);
                        if (filterSPGGroup.ContainsCurrentUser)
                        {
                            containsCurrentUser = true;
                            break;
                        }
                    }
                }
            }
            return containsCurrentUser;
        }
        
		/// <summary>
		/// Gets the web server relative URL.
		/// </summary>
		/// <param name="web">The web.</param>
		/// <returns></returns>
        internal static string GetWebUrl(SPWeb web)
        {
            // Returns web.Url unchanged unless it is exactly "/", in which case it returns an
            // empty string.
            if (web.Url.Equals("/"))
            {
                return string.Empty;
            }
            return web.Url;
        }

		/// <summary>
		/// Gets the items from expression.
		/// </summary>
		/// <param name="currentList">The current list.</param>
		/// <param name="currentItem">The current item.</param>
		/// <param name="externalList">The external list.</param>
		/// <param name="expressString">The query string.</param>
		/// <returns></returns>
        internal static SPListItemCollection GetItemsFromExpression(SPList currentList, SPListItem currentItem, 
            SPList externalList, string expressString)
        {
            bool isError = false;
            string camlQuery = string.Empty;
            SPListItemCollection items = null;
            try
            {
                // With no expression the CAML is empty, so every item of externalList is returned.
                if (string.IsNullOrEmpty(expressString))
                {
                    camlQuery = string.Empty;
                }
                else
                {
                    Expression expression = new Expression(currentList, expressString);
                    // The expression is parsed against currentList and turned into CAML for
                    // externalList, so values taken from currentItem can become constants in the
                    // query.
                    camlQuery = expression.MakeCamlQueryString(externalList, currentItem);
                }
            }
            catch (ConstantResultException constantEx)
            {
                // An expression that reduces to a constant reaches here instead of producing CAML:
                // true means no filter, and false is handled like an error.
                if (constantEx.BoolResult)
                {
                    camlQuery = string.Empty;
                }
                else
                {
                    isError = true;
                }
            }
            catch (Exception)
            {
                isError = true;
            }

            // A null result means the expression failed or can never be true; an empty collection
            // means the query ran and matched nothing. Queries always run recursively from the
            // list root.
            if (!isError)
            {
                items = ProjectGlobal.QueryItems(externalList, camlQuery, null, true);
            }
            else
            {
                items = null;
            }

            return items;
        }

		/// <summary>
		/// Finds the child control by ID.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="controlID">The control ID.</param>
		/// <returns></returns>
        internal static Control FindChildControlByID(Control control, string controlID)
        {
            // Depth-first pre-order search: the control itself is checked first, then each child
            // subtree in order, and the first match found is returned.
            if (control.ID != null && control.ID.Equals(controlID))
            {
                return control;
            }
            Control controlFound;
            foreach (Control c in control.Controls)
            {
                Control childControl = FindChildControlByID(c, controlID);
                if (childControl != null)
                {
                    controlFound = childControl;
                    return controlFound;
                }
            }
            return null;
        }

		/// <summary>
		/// Determines whether [is control have control ID] [the specified control].
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="controlID">The control ID.</param>
		/// <returns>
		/// 	<c>true</c> if [is control have control ID] [the specified control]; otherwise, <c>false</c>.
		/// </returns>
        public static bool IsControlHaveControlID(Control control, string controlID)
        {
            // control.ID must be set, because a null ID makes this Equals call throw.
            return control.ID.Equals(controlID);
        }

		/// <summary>
		/// Reads the XML.
		/// </summary>
		/// <param name="xmlString">The XML string.</param>
		/// <returns></returns>
        public static XmlNode ReadXml(string xmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            StringReader sr = new StringReader(xmlString);
            XmlReader reader = XmlReader.Create(sr);
            // ReadNode returns the first node of the string; the node belongs to xmlDoc but is not
            // attached to it.
            return xmlDoc.ReadNode(reader);
        }

        internal static XmlDocument ReadXmlAsDocument(string xmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            StringReader sr = new StringReader(xmlString);
            XmlReader reader = XmlReader.Create(sr);
            XmlNode node = xmlDoc.ReadNode(reader);
            // Unlike ReadXml, the node is attached as the document's root, so document-level
            // queries work on the result.
            xmlDoc.AppendChild(node);
            return xmlDoc;
        }

		/// <summary>
		/// Replaces the tokens in field value.
		/// </summary>
		/// <param name="fieldVal">The field val.</param>
		/// <param name="userLoginName">Name of the user login.</param>
		/// <returns></returns>
        internal static string ReplaceTokensInFieldValue(string fieldVal, string userLoginName, DateTime todayDate)
        {
            if (string.IsNullOrEmpty(fieldVal))
            {
                return fieldVal;
            }
            // The whole value is lower-cased before "[me]" is replaced, so the token matches in
            // any case, and the value returned later also comes back in lower case unless it is
            // reformatted as a date. Example: "[Me]" becomes the login name.
            fieldVal = fieldVal.ToLower().Replace(@"[me]", userLoginName);
            
            if (fieldVal.ToLower().Contains("[today]"))
            {
                try
                {
                    // The text after the first '+' or '-' must be a whole number of days. Example:
                    // "[today]-2" has no '+', splits on '-' into "[today]" and "2", and returns
                    // today minus two days. If parsing fails, execution falls through to
                    // FormatDateTimeStrings.
                    if (fieldVal.Contains("+"))
                    {
                        int offset = int.Parse(fieldVal.Split('+')[1].Trim());
                        todayDate = todayDate.AddDays(offset);
                    }
                    else if (fieldVal.Contains("-"))
                    {
                        int offset = -int.Parse(fieldVal.Split('-')[1].Trim());
                        todayDate = todayDate.AddDays(offset);
                    }
                    // Returns a sortable timestamp with no fractional seconds and no zone marker.
                    return todayDate.ToString("yyyy-MM-ddTHH:mm:ss");
                }
                catch
                {
                }
            }

            return FormatDateTimeStrings(fieldVal);
        }

        /// <summary>
        /// When comparing date-related filed with string, will have accuracy issue,
        /// so need to convert such as 2010-07-02T15:51:00Z to 2010-07-02T15:51:00
        /// </summary>
        /// <param name="fieldVal">The field val.</param>
        /// <returns></returns>
        internal static string FormatDateTimeStrings(string fieldVal)
        {
            if (string.IsNullOrEmpty(fieldVal))
            {
                return fieldVal;
            }

            string result;
            try
            {
                // Trailing 'z' or 'Z' characters are removed so the parsed value carries no UTC
                // marker. Parsing uses the current culture, and text that does not parse is
                // returned unchanged.
                DateTime dt = DateTime.Parse(fieldVal.TrimEnd('z').TrimEnd('Z'));
                result = dt.ToString("yyyy-MM-ddTHH:mm:ss");
            }
            catch
            {
                result = fieldVal;
            }
            return result;
        }

		/// <summary>
		/// if workflow type is NewForm, contain three pages: 
		/// "NewFormPage1","NewFormPage2","Ended"
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
        internal static bool ContainNewForm(SPList list)
        {
            // True for every list that is not a document library. Among document libraries, only
            // the web page library template and the template with value 1301 return true.
            return !(list is SPDocumentLibrary)
                || list.BaseTemplate == SPListTemplateType.WebPageLibrary
                || (int)list.BaseTemplate == 1301;
        }

		/// <summary>
		/// Gets the suffix identifier.
		/// </summary>
        internal static string GetSuffixIdentifier(Assembly assemblyForSuffix)
        {
            string suffixIdentifier = string.Empty;
            bool enableTick = false;
            if (assemblyForSuffix != null)
            {
                object[] customAttributes = assemblyForSuffix.GetCustomAttributes(false);
                foreach (object attribute in customAttributes)
                {
                    if (attribute is DebuggableAttribute)
                    {
                        enableTick = (attribute as DebuggableAttribute).IsJITTrackingEnabled;
                    }
                    if (attribute is AssemblyFileVersionAttribute)
                    {
                        suffixIdentifier = (attribute as AssemblyFileVersionAttribute).Version;
                    }
                }
            }
            if (enableTick || assemblyForSuffix == null)
            {
                //in release version, we don't have to use ticks as the suffix.
                suffixIdentifier = suffixIdentifier + System.DateTime.Now.Ticks.ToString();
            }
            return suffixIdentifier;
        }

        /// <summary>
        /// Compares as sets with equal counts, not as multisets. Example: {a, a, b} and {a, b, b}
        /// both have count 3, and each contains every item of the other, so the result is true.
        /// </summary>
        internal static bool CollectionContainSameItems<T>(ICollection<T> list1, ICollection<T> list2)
        {
            bool containSame = true;
            if (list1.Count != list2.Count)
            {
                containSame = false;
                return containSame;
            }

            foreach (T item in list1)
            {
                // Containment is checked in both directions; the second pass runs only if the
                // first one found every item.
                if (!list2.Contains(item))
                {
                    containSame = false;
                    break;
                }
            }
            if (containSame)
            {
                foreach (T item in list2)
                {
                    if (!list1.Contains(item))
                    {
                        containSame = false;
                        break;
                    }
                }
            }
            return containSame;
      
        }

        /// <summary>
        /// Adds only items not already in target. Duplicates within collection itself are also
        /// added only once, because target grows as the loop runs.
        /// </summary>
        internal static void UniqueAddRange<T>(ICollection<T> target, ICollection<T> collection)
        {
            foreach (T item in collection)
            {
                if (!target.Contains(item))
                {
                    target.Add(item);
                }
            }
        }

        /// <summary>
        /// Calls a parameterless non-public instance method by name on the runtime type of target;
        /// missing members throw.
        /// </summary>
        internal static object InvokeMethod(object target, string methodName)
        {
            Type delgtType = target.GetType();
            return delgtType.InvokeMember(methodName,
                BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
                null, target, null);
        }

        internal static object GetProperty(object target, string propertyName)
        {
            Type delgtType = target.GetType();
            return GetProperty(delgtType, target, propertyName);
        }

        /// <summary>
        /// Reads a public or non-public instance property through the given type, which may be a
        /// base type of target when the property is declared there.
        /// </summary>
        internal static object GetProperty(Type type, object target, string propertyName)
        {
            return type.InvokeMember(propertyName,
                BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null, target, null);
        }

        internal static object GetField(object target, string fieldName)
        {
            object fieldValue = null;
            Type delgtType = target.GetType();
            
            try
            {
               // Any failure, such as a wrong field name, is swallowed and returns null, so null
               // can mean either "missing" or a real null value.
               fieldValue= delgtType.InvokeMember(fieldName,
                BindingFlags.GetField | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null, target, null);
            }
            catch
            {
            }
            return fieldValue;
        }

        internal static void SetField(object target, string fieldName, object value)
        {
            Type delgtType = target.GetType();
            // Only non-public instance or static fields are matched; errors propagate.
            delgtType.InvokeMember(fieldName,
             BindingFlags.SetField
             | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, null, target,
             new object[] { value });
        }

        internal static string GetControlCallbackHtml(Control control)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter(sw);
            // Renders the control's HTML into a string, for example to return markup from a client
            // callback.
            control.RenderControl(htmlWriter);
            return sb.ToString();
        }

        internal static string GetChildControlsCallbackHtml(Control control)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Control childControl in control.Controls)
            {
                // Renders each direct child and joins the results without a separator; the
                // parent's own tag is not rendered.
                sb.Append(ProjectGlobal.GetControlCallbackHtml(childControl));
            }
            return sb.ToString();
        }

        internal static void RegisterJavascriptFile(Page page, Type scriptType, string scriptFileUrl)
        {
            // The include is keyed by the plain URL while the registered src carries the suffix,
            // so a suffix that changes from call to call cannot cause the same script to be
            // registered twice.
            string script = UrlUtility.MakeSuffixedJavascriptUrl(scriptFileUrl,Assembly.GetExecutingAssembly());
            if (!page.ClientScript.IsClientScriptIncludeRegistered(scriptType, scriptFileUrl))
            {
                page.ClientScript.RegisterClientScriptInclude(scriptType, scriptFileUrl, script);
            }
        }

        internal static string GetFormNameFromUrl(Uri url)
        {
            // Returns the last path segment. Example: "/Lists/Tasks/NewForm.aspx" gives
            // "NewForm.aspx", and a path ending in '/' gives an empty string.
            string[] urlSegments = url.LocalPath.Split('/');
            if (urlSegments.Length == 0)
            {
                return string.Empty;
            }
            return urlSegments[urlSegments.Length - 1];
        }

        internal static System.Web.UI.Control MenuFindControlByWalking(Control namingContainer, string id)
        {
            Type targetType = typeof(Menu);
            // Calls the non-public static FindControlByWalking of the Menu type through
            // reflection, passing the naming container and the ID.
            return (Control)targetType.InvokeMember("FindControlByWalking",
                    BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.NonPublic,
                    null, null, new object[] { namingContainer, id });
        }
        internal static string EscapeFormUrl(string url)
        {
            // Only spaces are escaped; every other character is left as it is.
            return url.Replace(" ", "%20");
        }

        public static List<Guid> GetAllCanOpenWebIds(SPWeb currentWeb, SPUser currentUser)
        {
            List<Guid> webIds = new List<Guid>();
            if (currentWeb != null)
            {

                // Without this code and granting permissions to the Web service 
                // application for the content database, the web part would not 
                // be able to enumerate the sites and librararies to populate the dropdown lists.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // The site and web are reopened inside the elevated delegate so that they
                    // carry elevated rights; the objects passed in keep the caller's rights.
                    using (SPSite site = new SPSite(currentWeb.Site.ID))
                    {
                        using (SPWeb web = site.OpenWeb(currentWeb.ID))
                        {
                            webIds.AddRange(GetCanOpenWebIds(web,currentUser));
                        }
                    }
                });
            }
            return webIds;
        }

        private static List<Guid> GetCanOpenWebIds(SPWeb web, SPUser currentUser)
        {
            List<Guid> webIds = new List<Guid>();
            if (web != null)
            {
                // Checks only the immediate child webs, not deeper levels. Each child web is
                // disposed after its permission check.
                for (int i = 0; i < web.Webs.Count; i++)
                {
                    using (SPWeb childWeb = web.Webs[i])
                    {
                        // With a user, Open permission is checked for that login; without one, the
                        // overload with no login is used.
                        if ((currentUser !=null && childWeb.DoesUserHavePermissions(currentUser.LoginName, SPBasePermissions.Open))
                            ||(currentUser ==null && childWeb.DoesUserHavePermissions(SPBasePermissions.Open)))
                        {
                            webIds.Add(childWeb.ID);
                        }
                    }
                }
            }
            return webIds;
        }

        internal static List<string> GetChildrenStartUpScripts(Control control)
        {
            List<string> startUpScripts = new List<string>();
            foreach (Control childControl in control.Controls)
            {
                // Invisible controls are skipped along with their entire subtrees, so scripts from
                // hidden parts of the page are not collected.
                if (childControl.Visible)
                {
                    if (childControl is IStartupScriptControl)
                    {
                        IStartupScriptControl startScriptControl = childControl as IStartupScriptControl;
                        startUpScripts.AddRange(startScriptControl.StartUpScripts);
                    }
                    if (childControl.Controls.Count>0)
                    {
                        startUpScripts.AddRange(ProjectGlobal.GetChildrenStartUpScripts(childControl));
                    }
                }
            }
            return startUpScripts;
        }

        internal static List<string> GetAllControlStartUpScripts(Control control)
        {
            List<string> startUpScripts = new List<string>();

            // The root control's own scripts come first, then its visible descendants' scripts in
            // depth-first order.
            if (control is IStartupScriptControl)
            {
                startUpScripts.AddRange((control as IStartupScriptControl).StartUpScripts);
            }

            startUpScripts.AddRange(ProjectGlobal.GetChildrenStartUpScripts(control));
            return startUpScripts;
        }

        internal static List<Guid> GetAllWebIDs(SPSite site)
        {
            List<Guid> webIds = new List<Guid>();
            // Returns an empty list when the site has no root web; the root web object itself is
            // not disposed here.
            if (site.RootWeb != null)
            {
                webIds = ProjectGlobal.GetAllWebIDs(site.RootWeb);
            }

            return webIds;
        }

        internal static List<Guid> GetAllWebIDs(SPWeb web)
        {
            List<Guid> webIds = new List<Guid>();

            if (web != null)
            {
                // Pre-order: each web's ID comes before its descendants' IDs. Each child web is
                // disposed once its subtree has been walked.
                webIds.Add(web.ID);
                if (web.Webs.Count != 0)
                {
                    foreach (SPWeb childWeb in web.Webs)
                    {
                        using (childWeb)
                        {
                            webIds.AddRange(ProjectGlobal.GetAllWebIDs(childWeb));
                        }
                    }
                }
            }

            return webIds;
        }
    }
}
