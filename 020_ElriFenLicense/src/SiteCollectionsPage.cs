/*
 * Holds static values for the site collections list page: its file name and captions. Most
 * captions are read from ProductLicenseFormRes on each access; one is a fixed literal.
 */
namespace ElriFen.License
{
    public class SiteCollectionsPage
    {
        /// <summary>
        /// The page file name alone, without a folder path.
        /// </summary>
        public static readonly string PageName = "SiteCollections.aspx";

        /// <summary>
        /// Each getter re-reads the resource property on every access instead of storing a copy.
        /// </summary>
        public static string PageDescription
        { 
            get 
            {
                return ProductLicenseFormRes.SiteCollectionListPageDescription; 
            } 
        }
        
        public static string ProductLicensePageHyperLinkText
        { 
            get 
            {
                return ProductLicenseFormRes.PageTitle;
            } 
        }
        
        public static string LicenseCenterHyperLinkText
        { 
            get 
            {
                return ProductLicenseFormRes.LicenseCenterPageTitle;
            } 
        }
        
        public static string PageTitleLiteralText
        { 
            get 
            {
                return ProductLicenseFormRes.SiteCollectionListPageTitle;
            } 
        }
        
        /// <summary>
        /// The ID, user amount, user details header and user details text values use the same
        /// resource entries that LargestSiteCollection uses for its matching captions.
        /// </summary>
        public static string SiteIDHeader
        { 
            get 
            {
               return ProductLicenseFormRes.SiteCollectionListPage_SiteIDHeader; 
            } 
        }
        
        public static string UserAmountHeader
        { 
            get 
            {
                return ProductLicenseFormRes.SiteCollectionListPage_UserAmountHeader; 
            } 
        }
        
        public static string UserDetailsHeader
        {
            get 
            {
               return ProductLicenseFormRes .SiteCollectionListPage_UserDetailsHeader; 
            } 
        }
        
        public static string UserDetailsText
        { 
            get 
            {
               return ProductLicenseFormRes.SiteCollectionListPage_UserDetailsText; 
            } 
        }

        /// <summary>
        /// Unlike the other captions, this returns a literal, so it does not depend on
        /// ProductLicenseFormRes.
        /// </summary>
        public static string ElriFenSoftwareManagement
        { 
            get 
            {
                return "GarriRex Software Management";
            } 
        }
    }
}
