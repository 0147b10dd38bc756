/*
 * A web control that, while it initializes, redirects requests for older license management pages
 * in the Central Administration web application to the current license center page, passing the
 * FeatureId query value along. NeedToRedirect decides from the request URL and, for the old center
 * form, from the version property of the installed license management center feature.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.Common.Extensions;
using ElriFen.License.Resources;
using ElriFen.SharePoint;

namespace ElriFen.License.Management
{

    /// <summary>
    /// 重定向到P2P授权管理中心。
    /// </summary>
    public class RedirectControl : WebControl
    {
        #region Overrides of Control
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (NeedToRedirect())
            {
                var featureId = this.Context.Request.QueryString[FeatureId];
                //重定向到授权管理中心。
                var redirectUrl = LicenseManagementFormUrl.FormatWith(GetProductPath());
                // Response.Redirect with one argument ends the current response, so the rest of
                // the page lifecycle does not run.
                this.Context.Response.Redirect("{0}?{1}={2}".FormatWith(
                    redirectUrl
                    , FeatureId
                    , featureId));
            }
        }

        private bool NeedToRedirect()
        {
            // Requests to ordinary web applications are never redirected.
            if (Microsoft.SharePoint.SPContext.Current.Site.WebApplication.IsAdministrationWebApplication)
            {
                var url = this.Context.Request.Url.AbsoluteUri;
                // Pages under the Outlook integration path are left alone even when they match the
                // old form names below.
                if (url.Contains(OutlookIntergrationPath, StringComparison.OrdinalIgnoreCase))
                {
                    //SPO授权管理页面不需要重定向。
                    return false;
                }

                // A match on either the old per-product form name or the old center main form is
                // enough.
                return url.Contains(OldLicenseManagementFormName, StringComparison.OrdinalIgnoreCase)
                    || IsOldLicenseManagementCenterForm();
            }

            return false;
        }

        private bool IsOldLicenseManagementCenterForm()
        {
            // Looks up the license management center feature definition by its fixed ID; if it is
            // not installed in the farm, the old center form is not redirected.
            var licenseMgtFeature = SPFarm.Local.FeatureDefinitions[new Guid(LicenseManagementCenterFeatureId)];
            if (licenseMgtFeature == null)
            {
                return false;
            }

            var version = string.Empty;
            if (licenseMgtFeature.Properties[ProjectGlobal.FeatureKey_ProductVersion] != null)
            {
                version = licenseMgtFeature.Properties[ProjectGlobal.FeatureKey_ProductVersion].Value;
            }

            var url = this.Context.Request.Url.AbsoluteUri;
            return url.Contains(OldLicenseManagementCenterMainForm, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(version) || new Version(version).Major < 3);
        }
        #endregion

        #region 私有静态（共享）属性

        private string GetProductPath()
        {
            var productPath = string.Empty;
            object[] customAttr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ProductInfoAttribute), false);

            // Only the first ProductInfoAttribute is used; with none, the product path is an empty
            // string.
            if (customAttr != null && customAttr.Length > 0)
            {

                var attribut = customAttr[0] as ProductInfoAttribute;
                productPath = attribut.Name;
            }

            return productPath;
        }
        #endregion


        #region 私有静态（共享）字段
        private static readonly string LicenseManagementCenterFeatureId = "46cd899c-569d-47c8-8b11-38aaf5af02f6";
        private static readonly string OutlookIntergrationPath = "ElriFen.OutlookIntegration";
        private static readonly string OldLicenseManagementFormName = "ProductLicenseForm.aspx";
        private static readonly string LicenseManagementFormUrl = "/_admin/elrifen.foundation/licensemanagement/licensecentermainform.aspx";
        private static readonly string OldLicenseManagementCenterMainForm = "elrifen.licensemanagementcenter/licensecentermainform.aspx";
        private static readonly string FeatureId = "FeatureId";
        #endregion
    }
}
