/*
 * Lets a user pick an existing column and turn it into the lookup type named in the LookupType
 * query string, by rewriting the column's schema and then opening the field edit page. OnInit
 * reads the query string, picks the scope (one list if a List GUID is given, otherwise the site's
 * columns), checks ManagePermissions on that scope, and fills the dropdown on the first request.
 * The lookupType and currentList values it sets are shared by the button handlers, ModifySchema
 * and BuildPageNavigator, which all branch on whether currentList is null. OK rewrites the schema
 * only for real lookup fields and then redirects; Cancel returns to the new-column page for the
 * same type.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Taxonomy;

using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.CrossSiteLookup.Resource;

namespace ElriFen.CrossSiteLookup.Pages
{
    public class ConvertFromForm : PageBase
    {
        public static readonly string PageName = "ConvertFromForm.aspx";
        /// <summary>
        /// Query-string key for the list GUID; when it is absent or empty the page works on the
        /// site's columns instead.
        /// </summary>
        public static readonly string LIST = "List";
        /// <summary>
        /// Query-string key for the type name that ModifySchema writes into the field's Type
        /// attribute.
        /// </summary>
        public static readonly string LOOKUP_TYPE = "LookupType";

        public static readonly string LookupTypeCascaded = "Rentanor.SharePoint.LookupPro.CascadedLookup";
        public static readonly string LookupTypeCrossSite = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";
        /// <summary>
        /// Added to the type name for multi-value lookups, so "...CrossSiteLookup" becomes
        /// "...CrossSiteLookup.Multi".
        /// </summary>
        public static readonly string MULTIPLE_POSTFIX = ".Multi";

        protected string pageTitle = string.Empty;
        protected string pageDescription = string.Empty;
        protected string pageTitleInArea = string.Empty;
        protected string convertFromTitle = string.Empty;
        protected string convertFromDescription = string.Empty;

        protected DropDownList LookupFieldDropDownList;
        protected Button OKButton;
        protected Button CancelButton;

        protected RadioButton RadPushDownYes;
        protected RadioButton RadPushDownNo;

        protected InputFormSection UpdateToListSetting;

        private string lookupType;
        /// <summary>
        /// Stays null in site-column mode; every later step uses that null to choose list or site
        /// URLs and behaviour.
        /// </summary>
        private SPList currentList;

        protected InputFormSection ConverFieldsSection;

        protected SiteNavigatorControl SiteNavigatorControl;
        protected SiteNavigatorControlV3 NavigatorControlV3;
        protected SiteNavigatorControl NavigatorTitleV3;
        protected ListSiteMapPathControl SiteMapControl;
        protected EncodedLiteral EncodedLiteralTitleArea;

        /// <summary>
        /// Virtual, so a subclass can supply the display name that is formatted into the page title
        /// and descriptions.
        /// </summary>
        protected virtual string LookupDisplayName
        {
            get
            {
                return Resource.ElriFen_CrossSiteLookup.TypeDisplayName;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Read on every request, postbacks included, because the OK and Cancel handlers and
            // the navigator all use it.
            this.lookupType = Request.QueryString[LOOKUP_TYPE];
            this.pageTitle = ConvertFromFormRes.PageTitle;
            this.pageDescription = string.Format(ConvertFromFormRes.PageDescription, LookupDisplayName);
            this.pageTitleInArea = string.Format(ConvertFromFormRes.PageTitleInArea, this.LookupDisplayName);
            convertFromTitle = string.Format(ConvertFromFormRes.ConvertFromTitle, LookupDisplayName);
            convertFromDescription = string.Format(ConvertFromFormRes.ConvertFromDescription, LookupDisplayName);

            SPFieldCollection availableFields = null;

            if (string.IsNullOrEmpty(this.Request.QueryString[LIST]))
            {
                // Site-column mode requires ManagePermissions on the web before Web.Fields is
                // used.
                PermissionUtility.VerifyPermissions(Web, SPBasePermissions.ManagePermissions);
                availableFields = Web.Fields;
            }
            else
            {
                // A List value that is not a valid GUID makes the Guid constructor throw a
                // FormatException.
                Guid listId = new Guid(this.Request.QueryString[LIST]);
                currentList = Web.Lists[listId];
                PermissionUtility.VerifyPermissions(currentList, SPBasePermissions.ManagePermissions);
                availableFields = currentList.Fields;
                // The push-down choice only applies to site columns, so it is hidden when editing
                // a list's column.
                this.UpdateToListSetting.Visible = false;
            }

            // The list is filled only on the first request; on postback it is not rebuilt, so the
            // user's posted selection is kept.
            if (!IsPostBack)
            {
                LookupFieldDropDownList.Items.Clear();
                if (availableFields != null)
                {
                    foreach (SPField field in availableFields)
                    {
                        if (ProjectGlobal.IsValidConvertField(field, lookupType))
                        {
                            // The item value is the field GUID as a string, which OKButton_Click
                            // parses back into a Guid.
                            LookupFieldDropDownList.Items.Add(new ListItem(field.Title, field.Id.ToString()));
                        }
                    }
                }
            }
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no field qualified, and then the click does nothing and the
            // page stays.
            if (LookupFieldDropDownList.SelectedIndex >= 0)
            {
                string redirectUrl = "";
                Guid fieldId = new Guid(LookupFieldDropDownList.SelectedValue);
                SPField field;
                if (currentList != null)
                {
                    field = currentList.Fields[fieldId];
                    // Only real lookup fields have their schema changed; any other selected field
                    // still leads to the edit page.
                    if (FieldUtility.IsRealLookupField(field))
                    {
                        ModifySchema(field, lookupType);
                    }
                    redirectUrl = string.Format("{0}/_layouts/FldEditEx.aspx?List={1}&Field={2}", Web.Url, HttpUtility.UrlEncode(currentList.ID.ToString()), HttpUtility.UrlEncode(field.InternalName));

                }
                else
                {
                    field = Web.Fields[fieldId];
                    // This is set before ModifySchema because the field.Update() call there is
                    // what applies it to lists that use this site column.
                    if (RadPushDownYes.Checked)
                    {
                        field.PushChangesToLists = true;
                    }
                    else
                    {
                        field.PushChangesToLists = false;
                    }
                    if (FieldUtility.IsRealLookupField(field))
                    {
                        ModifySchema(field, lookupType);
                    }
                    redirectUrl = string.Format("{0}/_layouts/FldEditEx.aspx?Field={1}", Web.Url , HttpUtility.UrlEncode(field.InternalName));
                }

                // The URL already has a query string, so the dialog flag is added with "&".
                if (IsDialogMode)
                {
                    redirectUrl += "&IsDlg=1";
                }

                // Response.Redirect(string) ends the current response, so no code after it runs.
                this.Response.Redirect(redirectUrl);
            }
        }

        /// <summary>
        /// Rewrites the field's schema attributes in place and saves them with one Update. For a
        /// multi-value lookup with type T, Type becomes "T.Multi" and BaseRenderingType is removed.
        /// A missing WebId is filled with the owning web's ID, and a List of "Self" is replaced
        /// with the actual list GUID.
        /// </summary>
        private void ModifySchema(SPField field, string typeName)
        {
            SPFieldLookup fieldLookup = field as SPFieldLookup;
            // Assumes an SPFieldLookup; both callers first check it with
            // FieldUtility.IsRealLookupField.
            if (fieldLookup.AllowMultipleValues)
            {
                typeName += MULTIPLE_POSTFIX;
                FieldUtility.RemoveFieldMetaValue(field, "BaseRenderingType");
            }
            FieldUtility.SetFieldMetaValue(field, "Type", typeName);

            string webId = FieldUtility.GetFieldMetaValue(field, "WebId");
            if (string.IsNullOrEmpty(webId))
            {
                SPWeb parentWeb = currentList != null ? currentList.ParentWeb : Web;
                // The "B" format writes the GUID in braces, as in
                // {00000000-0000-0000-0000-000000000000}.
                FieldUtility.SetFieldMetaValue(field, "WebId", parentWeb.ID.ToString("B"));
            }
            string listId = FieldUtility.GetFieldMetaValue(field, "List");
            // A "Self" reference is only resolved in list mode, since site mode has no currentList
            // to supply a GUID.
            if (currentList != null && listId == "Self")
            {
                FieldUtility.SetFieldMetaValue(field, "List", currentList.ID.ToString("B"));
            }
            // Saves every attribute changed above in one call; nothing is stored until this call
            // runs.
            field.Update();
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            string redirectUrl = string.Empty;
            if (currentList != null)
            {
                // Cancel goes back to the new-column page, passing the list and the same type
                // parameter.
                redirectUrl = string.Format("{0}/_layouts/FldNewEx.aspx?List={1}&FieldTypeParam={2}", Web.Url, 
                        HttpUtility.UrlEncode(currentList.ID.ToString()), lookupType);
            }
            else
            {
                // Site mode passes the incoming Web request value through unchanged.
                redirectUrl = string.Format("{0}/_layouts/FldNewEx.aspx?Web={1}&FieldTypeParam={2}", Web.Url, Page.Request["Web"], lookupType);
            }

            if (IsDialogMode)
            {
                redirectUrl += "&IsDlg=1";
            }

            this.Response.Redirect(redirectUrl);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Texts are applied in PreRender, after OnInit has formatted the descriptions.
            OKButton.Text = ConvertFromFormRes.OKButton_Text;
            CancelButton.Text = ConvertFromFormRes.CancelButton_Text;

            this.ConverFieldsSection.Title = this.convertFromTitle;
            this.ConverFieldsSection.Description = convertFromDescription;

            this.EncodedLiteralTitleArea.Text = ConvertFromFormRes.PageTitleInArea;

        }

        protected override void BuildPageNavigator()
        {

            // Builds the breadcrumb trail; the controls attached to NodeAdding depend on the web's
            // UI version.
            NavigatorManager navigatorManager = new NavigatorManager();

            if (Web.UIVersion == BrowserVersion.V4)
            {
                navigatorManager.NodeAdding += this.SiteNavigatorControl.AppendNavigatorItem;

                navigatorManager.SetRoot(Web);

                this.SiteMapControl.EntryPointUrl = SPContext.Current.Web.ServerRelativeUrl;
                navigatorManager.NodeAdding += this.SiteMapControl.AddNode;
            }
            else if (Web.UIVersion == BrowserVersion.V3)
            {

                navigatorManager.NodeAdding += this.NavigatorControlV3.AppendNavigatorItem;

                navigatorManager.SetRoot(Web);

                navigatorManager.NodeAdding += this.NavigatorTitleV3.AppendNavigatorItem;
            }

            // List mode adds list, list settings and create-column nodes; site mode adds site
            // settings, site columns and create-column nodes.
            if (currentList != null)
            {
                // The list title is HTML-encoded because it is user-supplied text.
                navigatorManager.AddNode(HttpUtility.HtmlEncode(currentList.Title), currentList.DefaultViewUrl);
                navigatorManager.AddNode(ConvertFromFormRes.ListSettingPageTitle,
                     SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/ListEdit.aspx?list={1}", Web.Url, currentList.ID), true));
                navigatorManager.AddNode(ConvertFromFormRes.CreateColumnPageTitle, string.Format("{0}/_layouts/FldNewEx.aspx?List={1}&FieldTypeParam={2}", Web.Url,
                    HttpUtility.UrlEncode(currentList.ID.ToString()), lookupType));
            }
            else
            {
                navigatorManager.AddNode(ConvertFromFormRes.SiteSettingPageTitle, SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/settings.aspx", Web.Url), true));
                navigatorManager.AddNode(ConvertFromFormRes.SiteColumnsPageTitle,
                    SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/mngfield.aspx", Web.Url), true));
                navigatorManager.AddNode(ConvertFromFormRes.CreateColumnPageTitle, string.Format("{0}/_layouts/FldNewEx.aspx?Web={1}&FieldTypeParam={2}", Web.Url, Page.Request["Web"], lookupType));
            }

            if (Web.UIVersion == BrowserVersion.V4)
            {
                // Detached before the last node, so in V4 the page-title node is not passed to
                // SiteNavigatorControl through this handler.
                navigatorManager.NodeAdding -= this.SiteNavigatorControl.AppendNavigatorItem;
            }

            navigatorManager.AddNode(this.pageTitle);
        }
    }
}
