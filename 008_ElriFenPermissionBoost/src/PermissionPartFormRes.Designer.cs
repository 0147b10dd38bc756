namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionPartFormRes.resx (no Designer file came with the part).
    internal class PermissionPartFormRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionPartFormRes", typeof(PermissionPartFormRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AddFormPermission {
            get { return ResourceManager.GetString("AddFormPermission", Culture); }
        }

        internal static string AddItemPermission {
            get { return ResourceManager.GetString("AddItemPermission", Culture); }
        }

        internal static string AddViewPermission {
            get { return ResourceManager.GetString("AddViewPermission", Culture); }
        }

        internal static string CancelButtonText {
            get { return ResourceManager.GetString("CancelButtonText", Culture); }
        }

        internal static string DeleteButtonText {
            get { return ResourceManager.GetString("DeleteButtonText", Culture); }
        }

        internal static string DeleteButtonWarning {
            get { return ResourceManager.GetString("DeleteButtonWarning", Culture); }
        }

        internal static string ModifyFormPermission {
            get { return ResourceManager.GetString("ModifyFormPermission", Culture); }
        }

        internal static string ModifyItemPermission {
            get { return ResourceManager.GetString("ModifyItemPermission", Culture); }
        }

        internal static string ModifyViewPermission {
            get { return ResourceManager.GetString("ModifyViewPermission", Culture); }
        }

        internal static string OKButtonText {
            get { return ResourceManager.GetString("OKButtonText", Culture); }
        }

        internal static string PageTitle {
            get { return ResourceManager.GetString("PageTitle", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
