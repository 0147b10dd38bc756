namespace ElriFen.License.Resources {
    /// <summary>
    ///   Strongly typed access to the resource ElriFen.License.Resources.MessageFormRes (MessageFormRes.resx has the texts).
    /// </summary>
    internal class MessageFormRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MessageFormRes() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.License.Resources.MessageFormRes", typeof(MessageFormRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string PageTitleSuccess {
            get { return ResourceManager.GetString("PageTitleSuccess", resourceCulture); }
        }

        internal static string PageTitleError {
            get { return ResourceManager.GetString("PageTitleError", resourceCulture); }
        }

        internal static string ThanksInfo {
            get { return ResourceManager.GetString("ThanksInfo", resourceCulture); }
        }

        internal static string DescriptionText {
            get { return ResourceManager.GetString("DescriptionText", resourceCulture); }
        }

        internal static string RegisterSuccessfully {
            get { return ResourceManager.GetString("RegisterSuccessfully", resourceCulture); }
        }

        internal static string RegisterError {
            get { return ResourceManager.GetString("RegisterError", resourceCulture); }
        }

        internal static string Back {
            get { return ResourceManager.GetString("Back", resourceCulture); }
        }

        internal static string Close {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }
    }
}
