/*
 * Back end for the page that shows the values a license is bound to: server code, farm ID, farm
 * user count and an optional site collection, with radio buttons for the license type. OnInit
 * fills the machine-specific values and, when a SiteId query value is present, resolves that site
 * collection's URL with elevated rights. RegisterScript adds the GenerateLicenseForm.js include
 * plus generated blocks that map server control IDs to client IDs and pass localized strings and
 * link styles. SetPageResource sets the localized control texts.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common.Extensions;
using ElriFen.License.Resources;
using ElriFen.SharePoint;
using ElriFen.Web;
using SpSite = Microsoft.SharePoint.SPSite;

namespace ElriFen.License.Management
{
    using Res = GenerateLicenseFormRes;

    public class GenerateLicenseForm : PageBase
    {
        #region 页面控件

        protected Panel InputPanel;
        protected Literal PageTitleLiteral;
        protected Literal TitleAreaLiteral;
        protected Label LicenseDecriptionLabel;
        protected Label LicenseTypeLabel;
        protected RadioButton ServerLicenseRadioButton;
        protected Label ServerCodeTextLabel;
        protected Label ServerCodeValueLabel;
        protected HiddenField ServerCodeHiddenField;
        protected RadioButton FarmLiscenseRadioButton;
        protected Label FarmIdTextLabel;
        protected Label FarmIdValueLabel;
        protected Label FarmUserTextLabel;
        protected Label FarmUserValueLabel;
        protected RadioButton SiteCollectionRadioButton;
        protected Label SiteCollectionTextLabel;
        protected HyperLink SiteCollectionValueLabel;
        protected Label SiteCollectionIdTextLabel;
        protected Label SiteCollectionIdValueLabel;
        protected SPLinkButton SiteCollectionChangeButton;
        protected Label SiteCollectionIdValidateLabel;
        protected Button DownloadButton;
        protected Button CloseButton;

        #endregion

        #region Overrides of Control

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e">为事件提供数据的<see cref="T:System.EventArgs"/>对象。</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The B format writes the farm GUID inside braces.
            this.FarmIdValueLabel.Text = SPFarm.Local.Id.ToString("B");
            var serverCode = LicenseUtilityEx.GetServerCode();
            // The displayed copy gets a separator every 41 characters so the long code wraps,
            // while the hidden field keeps the unbroken code so it can be read back without
            // removing separators.
            this.ServerCodeValueLabel.Text = LongStringSeparator.Instance.LongStringEncode(serverCode);//服务器码
            this.ServerCodeHiddenField.Value = serverCode;
            // When SiteId is present it must be GUID text, because GetSiteUrlFromSiteId passes it
            // to the Guid constructor, which throws on anything else.
            var siteIdString = this.Request.QueryString[QueryStringKeySiteId];
            if (!string.IsNullOrEmpty(siteIdString))
            {
                this.SiteCollectionIdValueLabel.Text = siteIdString;
                this.SiteCollectionValueLabel.Text = this.GetSiteUrlFromSiteId(siteIdString);
                // The resolved URL is used both as the link text and as its target.
                this.SiteCollectionValueLabel.NavigateUrl = this.SiteCollectionValueLabel.Text;

            }
        }
        #endregion

        #region Overrides of SPAdministrationPage
        /// <summary>
        /// 注册脚本块
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();

            var type = GetType();
            var scriptKey = "ElriFen.License.Management.GenerateLicenseForm";

            // The include is registered only once under this key, even if RegisterScript runs
            // again.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(scriptKey))
            {
                var scriptUrl = "GenerateLicenseForm.js";
                Page.ClientScript.RegisterClientScriptInclude(
                    type,
                    scriptKey,
                    UrlUtility.MakeSuffixedJavascriptUrl(scriptUrl, Assembly.GetExecutingAssembly()));
            }

            //注入页面控件的ID。
            var idJs = new StringBuilder();
            idJs.AppendLine("var ControlId = {};");
            // Only direct children of InputPanel are listed, so controls nested deeper get no
            // ControlId entry; each entry reads ControlId.<ID> = "<ClientID>";.
            foreach (Control control in this.InputPanel.Controls)
            {
                if (!string.IsNullOrEmpty(control.ID) && !string.IsNullOrEmpty(control.ClientID))
                {
                    idJs.AppendLine(string.Format("ControlId.{0} = \"{1}\";",
                                                  control.ID,
                                                  control.ClientID));
                }
            }

            // The true argument makes ASP.NET wrap the text in script tags.
            Page.ClientScript.RegisterClientScriptBlock(type, "ControlId", idJs.ToString(), true);

            //注入资源

            var resJs = new StringBuilder();
            resJs.AppendLine("var SPB_Resource = {};");
            // These are the same two captions SetPageResource chooses between for
            // SiteCollectionChangeButton.
            resJs.AppendLine(string.Format("SPB_Resource.{0} = \"{1}\";", "SiteCollectionChange", Res.SiteCollectionChange));
            resJs.AppendLine(string.Format("SPB_Resource.{0} = \"{1}\";", "SiteCollectionSelect", Res.SiteCollectionSelect));
            Page.ClientScript.RegisterClientScriptBlock(type, "SPB_Resource", resJs.ToString(), true);

            var cssJs = new StringBuilder();
            cssJs.AppendLine("<style type=\"text/css\">");
            cssJs.AppendLine("a.spb-disable-link{color:#4c4c4c;cursor:default;}");
            cssJs.AppendLine("a.spb-disable-link:hover{color:#4c4c4c;text-decoration:none;}");
            cssJs.AppendLine("a.spb-enable-link{color:#0072bc;cursor:pointer;}");
            cssJs.AppendLine("a.spb-enable-link:hover{text-decoration:underline;}");
            cssJs.AppendLine("</style>");
            // The argument is false here because the text already carries its own style element,
            // and script tags around it would break it.
            Page.ClientScript.RegisterClientScriptBlock(type, "SPB_CSS_Resource", cssJs.ToString(), false);
        }
        #endregion

        /// <summary>
        /// 置页面资源。
        /// </summary>
        protected override void SetPageResource()
        {
            base.SetPageResource();
            this.PageTitleLiteral.Text = Res.PageTitle;
            this.TitleAreaLiteral.Text = String.Empty;

            this.LicenseDecriptionLabel.Text = Res.PageDescription;
            this.LicenseTypeLabel.Text = Res.LicenseTypeDescription;

            this.ServerLicenseRadioButton.Text = Res.ServerLicense;
            this.ServerCodeTextLabel.Text = Res.ServerCode;

            this.FarmLiscenseRadioButton.Text = Res.FarmLicense;
            this.FarmIdTextLabel.Text = Res.FarmID;

            this.SiteCollectionRadioButton.Text = Res.SiteCollectionLicense;
            this.SiteCollectionTextLabel.Text = Res.SiteCollection;
            this.SiteCollectionIdTextLabel.Text = Res.SiteCollectionID;

            this.DownloadButton.Text = Res.Download;
            this.CloseButton.Text = Res.Close;

            // SiteCollectionIdValueLabel is filled only in OnInit from the SiteId query value, so
            // the button shows the Change caption when a site collection was passed in and the
            // Select caption otherwise.
            if (!string.IsNullOrEmpty(this.SiteCollectionIdValueLabel.Text))
            {
                this.SiteCollectionChangeButton.Text = Res.SiteCollectionChange;
            }
            else
            {
                this.SiteCollectionChangeButton.Text = Res.SiteCollectionSelect;
            }

            this.SiteCollectionIdValidateLabel.Text = Res.SiteCollectionIdValidate;

            this.FarmUserTextLabel.Text = Res.FarmUsers;
            // The farm user figure is GlobalEnvironment.GreatestSiteUserAmount, the same value the
            // largest site collection page shows.
            this.FarmUserValueLabel.Text = string.Format(Res.FarmUsersValueFormat, GlobalEnvironment.GreatestSiteUserAmount);

        }

        private string GetSiteUrlFromSiteId(string siteId)
        {
            var siteUrl = string.Empty;
            // The URL is copied out through the captured siteUrl variable, so no SPSite reference
            // is kept after the elevated delegate returns.
            SecurityUtility.RunWithElevatedPrivileges(
                  new Guid(siteId),
                  delegate(SpSite site)
                  {
                      siteUrl = site.Url;
                  });
            return siteUrl;
        }

        #region 公共静态（共享）属性
        /// <summary>
        /// 查询字符串键_网站集ID
        /// </summary>
        private static readonly string QueryStringKeySiteId = "SiteId";

        #endregion
    }
}
