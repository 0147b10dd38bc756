namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionSettingPageRes.resx (no Designer file came with the part).
    internal class PermissionSettingPageRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionSettingPageRes", typeof(PermissionSettingPageRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string NoListException {
            get { return ResourceManager.GetString("NoListException", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
