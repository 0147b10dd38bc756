namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.DownloadXMLDialogRes.resx (no Designer file came with the part).
    internal class DownloadXMLDialogRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.DownloadXMLDialogRes", typeof(DownloadXMLDialogRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string CancelBtnText {
            get { return ResourceManager.GetString("CancelBtnText", Culture); }
        }

        internal static string DownloadBtnText {
            get { return ResourceManager.GetString("DownloadBtnText", Culture); }
        }

        internal static string SettingsOf {
            get { return ResourceManager.GetString("SettingsOf", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
