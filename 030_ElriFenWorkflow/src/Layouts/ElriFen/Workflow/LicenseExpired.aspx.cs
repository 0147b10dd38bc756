/*
 * Sets the page's license control from the product license: whether it shows, its display mode,
 * its message and its link.
 */
using ElriFen.License;


namespace ElriFen.Workflow.Layouts.ElriFen.Workflow
{
    public partial class LicenseExpired : global::ElriFen.SharePoint.PageBase
    {
        private LicenseUtilityEx licenseUtil;
        /// <summary>
        /// Fetches the product license on first use and keeps it for the rest of this page
        /// instance.
        /// </summary>
        private LicenseUtilityEx LicenseUtil
        {
            get
            {
                if (licenseUtil == null)
                {
                    licenseUtil = ProjectGlobal.GetProductLicense();
                }
                return licenseUtil;
            }
        }

        protected override void ManageLicense()
        {
            spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;
        }
    }
}
