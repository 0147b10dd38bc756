namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.ViewPermissionSettingRes.resx (no Designer file came with the part).
    internal class ViewPermissionSettingRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ViewPermissionSettingRes", typeof(ViewPermissionSettingRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ViewPermissionType_Assignment {
            get { return ResourceManager.GetString("ViewPermissionType_Assignment", Culture); }
        }

        internal static string ViewPermissionType_Remove {
            get { return ResourceManager.GetString("ViewPermissionType_Remove", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
