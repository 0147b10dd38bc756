namespace ElriFen.License.Resources {
    /// <summary>
    ///   Strongly typed access to the resource ElriFen.License.Resources.GenerateLicenseFormRes (GenerateLicenseFormRes.resx has the texts).
    /// </summary>
    internal class GenerateLicenseFormRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal GenerateLicenseFormRes() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.License.Resources.GenerateLicenseFormRes", typeof(GenerateLicenseFormRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string SiteCollectionChange {
            get { return ResourceManager.GetString("SiteCollectionChange", resourceCulture); }
        }

        internal static string SiteCollectionSelect {
            get { return ResourceManager.GetString("SiteCollectionSelect", resourceCulture); }
        }

        internal static string PageTitle {
            get { return ResourceManager.GetString("PageTitle", resourceCulture); }
        }

        internal static string PageDescription {
            get { return ResourceManager.GetString("PageDescription", resourceCulture); }
        }

        internal static string LicenseTypeDescription {
            get { return ResourceManager.GetString("LicenseTypeDescription", resourceCulture); }
        }

        internal static string ServerLicense {
            get { return ResourceManager.GetString("ServerLicense", resourceCulture); }
        }

        internal static string ServerCode {
            get { return ResourceManager.GetString("ServerCode", resourceCulture); }
        }

        internal static string FarmLicense {
            get { return ResourceManager.GetString("FarmLicense", resourceCulture); }
        }

        internal static string FarmID {
            get { return ResourceManager.GetString("FarmID", resourceCulture); }
        }

        internal static string SiteCollectionLicense {
            get { return ResourceManager.GetString("SiteCollectionLicense", resourceCulture); }
        }

        internal static string SiteCollection {
            get { return ResourceManager.GetString("SiteCollection", resourceCulture); }
        }

        internal static string SiteCollectionID {
            get { return ResourceManager.GetString("SiteCollectionID", resourceCulture); }
        }

        internal static string Download {
            get { return ResourceManager.GetString("Download", resourceCulture); }
        }

        internal static string Close {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }

        internal static string SiteCollectionIdValidate {
            get { return ResourceManager.GetString("SiteCollectionIdValidate", resourceCulture); }
        }

        internal static string FarmUsers {
            get { return ResourceManager.GetString("FarmUsers", resourceCulture); }
        }

        internal static string FarmUsersValueFormat {
            get { return ResourceManager.GetString("FarmUsersValueFormat", resourceCulture); }
        }
    }
}
