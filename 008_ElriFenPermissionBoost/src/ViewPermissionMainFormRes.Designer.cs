namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.ViewPermissionMainFormRes.resx (no Designer file came with the part).
    internal class ViewPermissionMainFormRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ViewPermissionMainFormRes", typeof(ViewPermissionMainFormRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string PageDescription {
            get { return ResourceManager.GetString("PageDescription", Culture); }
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
