namespace ElriFen.License.Resources {
    /// <summary>
    ///   Strongly typed access to the resource ElriFen.License.Resources.VerifyLicenseFormRes (VerifyLicenseFormRes.resx has the texts).
    /// </summary>
    internal class VerifyLicenseFormRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal VerifyLicenseFormRes() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.License.Resources.VerifyLicenseFormRes", typeof(VerifyLicenseFormRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string PageTitle {
            get { return ResourceManager.GetString("PageTitle", resourceCulture); }
        }

        internal static string LicenseCodeLabel {
            get { return ResourceManager.GetString("LicenseCodeLabel", resourceCulture); }
        }

        internal static string VerifyButton {
            get { return ResourceManager.GetString("VerifyButton", resourceCulture); }
        }

        internal static string RegisteredMessage {
            get { return ResourceManager.GetString("RegisteredMessage", resourceCulture); }
        }
    }
}
