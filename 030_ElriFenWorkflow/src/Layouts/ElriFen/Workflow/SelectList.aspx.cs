using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.Workflow.Common;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.License;
using ElriFen.Workflow.Designer;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Extensions;

namespace ElriFen.Workflow.Layouts.ElriFen.Workflow
{
    /// <summary>
    /// Selects the list.
    /// </summary>
    public class SelectList : global::ElriFen.SharePoint.PageBase
    {
        #region Protected Fields

        /// <summary> The license message control. </summary>
        protected LicenseControl spbLicenseControl;

        /// <summary> The select list title label. </summary>
        protected Label SelectListLabel;

        /// <summary> The select list description label. </summary>
        protected Label SelectListDescLabel;

        /// <summary> The web label. </summary>
        protected Label WebLabel;

        /// <summary> The web panel. </summary>
        protected HtmlGenericControl WebPanel;

        /// <summary> The site drop down list. </summary>
        protected DropDownList dplistSelectSite;

        /// <summary> The list label. </summary>
        protected Label ListLabel;

        /// <summary> The list panel. </summary>
        protected HtmlGenericControl ListPanel;

        /// <summary> The list drop down list. </summary>
        protected DropDownList dplistSelectList;

        /// <summary> The hidden list field. </summary>
        protected HtmlInputHidden hidderList;

        /// <summary> The OK button. </summary>
        protected Button btnOk;

        /// <summary> The cancel button. </summary>
        protected Button btnCancel;

        #endregion

        #region Private Fields

        /// <summary> The helper instance. </summary>
        private ConfigPageHelper helper;

        /// <summary> The licenseUtil instance. </summary>
        private LicenseUtilityEx licenseUtil;

        /// <summary>
        /// Gets the license util.
        /// </summary>
        /// <value>The license util.</value>
        private LicenseUtilityEx LicenseUtil
        {
            // The license is loaded once per page instance, on first access.
            get
            {
                if (this.licenseUtil == null)
                {
                    this.licenseUtil = ProjectGlobal.GetProductLicense();
                }

                return this.licenseUtil;
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the dynamic site ID.
        /// </summary>
        /// <value>The dynamic site ID.</value>
        protected Guid DynamicSiteID
        {
            get
            {
                return SPContext.Current.Site.ID;
            }
        }

        /// <summary>
        /// Gets the dynamic site.
        /// </summary>
        /// <value>The dynamic site.</value>
        protected SPSite DynamicSite
        {
            get
            {
                // Returns the context site, which SharePoint disposes at the end of the request.
                return SPContext.Current.Site;
            }
        }

        /// <summary>
        /// Gets the dynamic web ID.
        /// </summary>
        /// <value>The dynamic web ID.</value>
        protected Guid DynamicWebID
        {
            get
            {
                // With nothing selected the first entry is picked, so an empty drop-down throws
                // here.
                if (this.dplistSelectSite.SelectedIndex < 0)
                {
                    this.dplistSelectSite.SelectedIndex = 0;
                }

                // Item values are web IDs, so the selected text must parse as a Guid.
                return new Guid(this.dplistSelectSite.Text);
            }
        }

        /// <summary>
        /// Gets the dynamic web.
        /// </summary>
        /// <value>The dynamic web.</value>
        protected SPWeb DynamicWeb
        {
            get
            {
                // Opens a new SPWeb on every access.
                return this.DynamicSite.OpenWeb(DynamicWebID);
            }
        }

        /// <summary>
        /// Gets the dynamic list ID.
        /// </summary>
        /// <value>The dynamic list ID.</value>
        protected Guid DynamicListID
        {
            get
            {
                if (this.dplistSelectList.SelectedIndex < 0)
                {
                    // Index 0 is the blank entry added first by BinddplistSelectList, whose empty
                    // value makes new Guid throw.
                    this.dplistSelectList.SelectedIndex = 0;
                }

                return new Guid(this.dplistSelectList.Text);
            }
        }

        /// <summary>
        /// Gets the dynamic list.
        /// </summary>
        /// <value>The dynamic list.</value>
        protected SPList DynamicList
        {
            get
            {
                return this.DynamicWeb.Lists[this.DynamicListID];
            }
        }

        /// <summary>
        /// Gets the current list ID.
        /// </summary>
        /// <value>The current list ID.</value>
        protected Guid CurrentListID
        {
            get
            {
                // Throws when the CurrentList query parameter is missing or not a Guid.
                string currentList = this.Page.Request.QueryString["CurrentList"];
                return new Guid(currentList);
            }
        }

        /// <summary>
        /// Gets the current list.
        /// </summary>
        /// <value>The current list.</value>
        protected SPList CurrentList
        {
            get
            {
                return this.Web.Lists[this.CurrentListID];
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Manages the license.
        /// </summary>
        protected override void ManageLicense()
        {
            base.ManageLicense();

            this.spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            this.spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            this.spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            this.spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;

            // OK stays disabled without a valid license, so no selection can be returned.
            this.btnOk.Enabled = LicenseUtil.LicenseValid;
        }

        /// <summary>
        /// Raises the <see cref="E:Init"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The helper is created on every request because btnOK_Click uses it on postback.
            this.helper = new ConfigPageHelper(this);

            if (!this.IsPostBack)
            {
                // Sites are bound in OnInit, so the selected web is set before Page_Load binds
                // lists from it.
                this.BindDataToSelectSite();

                if (!string.IsNullOrEmpty(this.Request.QueryString["selectedWeb"]))
                {
                    // Preselects the web passed in the query string; the value must be a web ID
                    // present in the list.
                    this.dplistSelectSite.Text = this.Request.QueryString["selectedWeb"];
                }
            }
        }

        /// <summary>
        /// Pages the load.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // The list binding reads DynamicWeb, so it depends on the site drop-down filled in
                // OnInit.
                this.BindDataToSelectList();

                if (!string.IsNullOrEmpty(this.Request.QueryString["selectedList"]))
                {
                    // Applied after BinddplistSelectList, so selectedList overrides the
                    // CurrentList preselection made there.
                    this.dplistSelectList.Text = this.Request.QueryString["selectedList"];
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Binds the data to select site.
        /// </summary>
        public void BindDataToSelectSite()
        {
            SPSite site = SPContext.Current.Site;

            this.BindWebDropDownList(site);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Binds the web drop down list.
        /// </summary>
        /// <param name="site">The site.</param>
        private void BindWebDropDownList(SPSite site)
        {
            try
            {
                if (this.dplistSelectSite != null)
                {
                    this.dplistSelectSite.Items.Clear();

                    List<ListItem> items = new List<ListItem>();
                    // Starts from the root web with an empty prefix; the tree is flattened into
                    // one item per web in depth-first order.
                    this.BuildWebItem(site.RootWeb, string.Empty, false, ref items);
                    this.dplistSelectSite.Items.AddRange(items.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the tree ends the request on the error page.
                SPUtility.TransferToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Builds the web item.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="isLast">if set to <c>true</c> [is last].</param>
        /// <param name="items">The items.</param>
        private void BuildWebItem(SPWeb web, string prefix, bool isLast, ref List<ListItem> items)
        {
            try
            {
                // Tree glyphs: the last child gets "└", others "├", each after the inherited
                // prefix.
                string prefixItem = (isLast) ? prefix + "　└" : prefix + "　├";

                if (web.IsRootWeb)
                {
                    // The root web is shown as "-" and adds nothing to the prefix of its children.
                    prefixItem = "-";
                }
                else
                {
                    // Children of a last child get blank indentation; otherwise a "│" continues
                    // the line down past later siblings.
                    prefix += (isLast) ? "　　　" : "　│　";
                }

                ListItem webItem = new ListItem(prefixItem + web.Title, web.ID.ToString());
                // The tooltip shows the bare title without tree glyphs.
                webItem.Attributes.Add("title", web.Title);
                items.Add(webItem);

                using (SPBWebList subWebs = web.GetSubwebs())
                {
                    // Sorting by title before counting makes the final sibling the one drawn with
                    // "└".
                    subWebs.Sort(this.CompareWebsite);
                    int subWebCount = subWebs.Count;
                    int i = 0;

                    foreach (SPWeb subWeb in subWebs)
                    {
                        i++;
                        // i equals subWebCount only for the last sorted subweb.
                        this.BuildWebItem(subWeb, prefix, (i == subWebCount), ref items);
                    }
                }
            }
            catch (Exception ex)
            {
                SPUtility.TransferToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Compares the website.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private int CompareWebsite(SPWeb x, SPWeb y)
        {
            // Culture-sensitive, case-sensitive title comparison.
            return string.Compare(x.Title, y.Title);
        }

        #endregion

        #region dplistSelectList

        /// <summary>
        /// Binds themSelectList.
        /// </summary>
        /// <param name="web">The web.</param>
        private void BinddplistSelectList(SPWeb web)
        {
            try
            {
                if (this.dplistSelectList != null)
                {
                    this.dplistSelectList.Items.Clear();

                    ListItem listOption = new ListItem();
                    // A blank first entry stands for no selection.
                    this.dplistSelectList.Items.Add(listOption);

                    SPListCollection webLists = web.Lists;

                    foreach (SPList item in webLists)
                    {
                        // Hidden lists and lists with RequestAccessEnabled off are not offered.
                        if (!item.Hidden && item.RequestAccessEnabled)
                        {
                            listOption = new ListItem();
                            listOption.Text = item.Title;
                            listOption.Value = item.ID.ToString();
                            listOption.Attributes.Add("title", listOption.Text);
                            this.dplistSelectList.Items.Add(listOption);
                        }
                    }

                    if (!this.IsPostBack)
                    {
                        // On first load the current list is preselected when it is among the shown
                        // items.
                        this.dplistSelectList.Text = this.Request.QueryString["CurrentList"];
                    }
                }
            }
            catch (Exception ex)
            {
                SPUtility.TransferToErrorPage(ex.Message);
            }
        }
        #endregion


        #region Event handler

        /// <summary>
        /// dplists the select site_ index changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void dplistSelectSite_IndexChanged(object sender, EventArgs e)
        {
            // Changing the site rebuilds the list drop-down for the newly selected web.
            this.BindDataToSelectList();
        }
        #endregion


        /// <summary>
        /// Binds the data to select list.
        /// </summary>
        public void BindDataToSelectList()
        {
            SPWeb parentWeb = this.DynamicWeb;

            this.BinddplistSelectList(parentWeb);
        }

        /// <summary>
        /// btnOKs the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnOK_Click(object sender, EventArgs e)
        {
            // Returns a JSON string such as {"siteId": "…", "webId":"…", "listId":"…" }; doubled
            // braces are literal braces in string.Format. The site ID comes from the current web,
            // not from the drop-down.
            this.helper.ReturnValue = string.Format("{{\"siteId\": \"{0}\", \"webId\":\"{1}\", \"listId\":\"{2}\" }}",
                this.Web.Site.ID.ToString(),
                this.dplistSelectSite.SelectedValue.ToString(),
                this.dplistSelectList.SelectedValue.ToString()
                );
            // Closes the dialog so the opener receives ReturnValue.
            this.helper.CloseWindow();
        }
    }
}
