/*
 * Supplies the site collection list page's file name and its localized texts: titles, link
 * captions, column headers and a users value format. Each property reads its resource from
 * SiteCollectionsFormRes on every access rather than caching it, so the class holds no state
 * beyond the constant page name.
 */
using ElriFen.Common.Text;
using ElriFen.License.Resources;

namespace ElriFen.License.Management
{
    public class SiteCollectionsPage
    {
        #region Constants
        /// <summary>
        /// A relative page file name only; callers supply whatever path or layout folder comes
        /// before it.
        /// </summary>
        public readonly static string PageName = "SiteCollections.aspx";
        #endregion

        #region HTML text
        public static string PageDescription
        {
            get { return SiteCollectionsFormRes.SiteCollectionListPageDescription; }
        }

        /// <summary>
        /// Returns the page title resource, so this link caption always matches the product license
        /// page's own title text.
        /// </summary>
        public static string ProductLicensePageHyperLinkText
        {
            get { return SiteCollectionsFormRes.PageTitle; }
        }

        public static string LicenseCenterHyperLinkText
        {
            get { return SiteCollectionsFormRes.LicenseCenterPageTitle; }
        }

        public static string PageTitleLiteralText
        {
            get { return SiteCollectionsFormRes.SiteCollectionListPageTitle; }
        }

        public static string SiteIDHeader
        {
            get { return SiteCollectionsFormRes.SiteCollectionListPage_SiteIDHeader; }
        }

        public static string UserAmountHeader
        {
            get { return SiteCollectionsFormRes.SiteCollectionListPage_UserAmountHeader; }
        }

        public static string UserDetailsHeader
        {
            get { return SiteCollectionsFormRes.SiteCollectionListPage_UserDetailsHeader; }
        }

        public static string UserDetailsText
        {
            get { return SiteCollectionsFormRes.SiteCollectionListPage_UserDetailsText; }
        }

        public static string ElriFenSoftwareManagement
        {
            get { return SiteCollectionsFormRes.ElriFenSoftManagement; }
        }

        public static string UsersValueFormat
        {
            get { return SiteCollectionsFormRes.UsersValueFormat; }
        }

        #endregion
    }
}
