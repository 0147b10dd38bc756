namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionMainFormRes.resx (no Designer file came with the part).
    internal class PermissionMainFormRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionMainFormRes", typeof(PermissionMainFormRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string CancelButtonText {
            get { return ResourceManager.GetString("CancelButtonText", Culture); }
        }

        internal static string ListSettingsPageNavigatorText {
            get { return ResourceManager.GetString("ListSettingsPageNavigatorText", Culture); }
        }

        internal static string OKButtonLabelText {
            get { return ResourceManager.GetString("OKButtonLabelText", Culture); }
        }

        internal static string OKButtonText {
            get { return ResourceManager.GetString("OKButtonText", Culture); }
        }

        internal static string PageDescription {
            get { return ResourceManager.GetString("PageDescription", Culture); }
        }

        internal static string PageNavigatorText {
            get { return ResourceManager.GetString("PageNavigatorText", Culture); }
        }

        internal static string PageTitle {
            get { return ResourceManager.GetString("PageTitle", Culture); }
        }

        internal static string PageTitleInArea {
            get { return ResourceManager.GetString("PageTitleInArea", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
