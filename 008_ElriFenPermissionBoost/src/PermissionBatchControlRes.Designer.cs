namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionBatchControlRes.resx (no Designer file came with the part).
    internal class PermissionBatchControlRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionBatchControlRes", typeof(PermissionBatchControlRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ApplyButtonText {
            get { return ResourceManager.GetString("ApplyButtonText", Culture); }
        }

        internal static string ApplyButtonWarning {
            get { return ResourceManager.GetString("ApplyButtonWarning", Culture); }
        }

        internal static string PeopleControlLabel_Text {
            get { return ResourceManager.GetString("PeopleControlLabel_Text", Culture); }
        }

        internal static string RoleLabel_Text {
            get { return ResourceManager.GetString("RoleLabel_Text", Culture); }
        }

        internal static string SetPermissionTypeAddItem_Text {
            get { return ResourceManager.GetString("SetPermissionTypeAddItem_Text", Culture); }
        }

        internal static string SetPermissionTypeRemoveItem_Text {
            get { return ResourceManager.GetString("SetPermissionTypeRemoveItem_Text", Culture); }
        }

        internal static string SetTypeLabel_Text {
            get { return ResourceManager.GetString("SetTypeLabel_Text", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
