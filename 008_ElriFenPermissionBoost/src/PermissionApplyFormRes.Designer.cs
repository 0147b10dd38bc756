namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionApplyFormRes.resx (no Designer file came with the part).
    internal class PermissionApplyFormRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionApplyFormRes", typeof(PermissionApplyFormRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string TrailingHTML {
            get { return ResourceManager.GetString("TrailingHTML", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
