namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionGrantControlRes.resx (no Designer file came with the part).
    internal class PermissionGrantControlRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionGrantControlRes", typeof(PermissionGrantControlRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AddButton_Text {
            get { return ResourceManager.GetString("AddButton_Text", Culture); }
        }

        internal static string DeleteButton_Tooltip {
            get { return ResourceManager.GetString("DeleteButton_Tooltip", Culture); }
        }

        internal static string DeletionConfirm {
            get { return ResourceManager.GetString("DeletionConfirm", Culture); }
        }

        internal static string PermissionTitleLabel_Text_FormPermission {
            get { return ResourceManager.GetString("PermissionTitleLabel_Text_FormPermission", Culture); }
        }

        internal static string PermissionTitleLabel_Text_ItemPermission {
            get { return ResourceManager.GetString("PermissionTitleLabel_Text_ItemPermission", Culture); }
        }

        internal static string TitleLabel_Text {
            get { return ResourceManager.GetString("TitleLabel_Text", Culture); }
        }

        internal static string ViewPermissionTitleLabel_Text {
            get { return ResourceManager.GetString("ViewPermissionTitleLabel_Text", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
