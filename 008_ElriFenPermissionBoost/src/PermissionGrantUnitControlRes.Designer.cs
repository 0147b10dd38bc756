namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionGrantUnitControlRes.resx (no Designer file came with the part).
    internal class PermissionGrantUnitControlRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionGrantUnitControlRes", typeof(PermissionGrantUnitControlRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ConditionTitleLabel_Text {
            get { return ResourceManager.GetString("ConditionTitleLabel_Text", Culture); }
        }

        internal static string EnableConditionCheckBox_Text {
            get { return ResourceManager.GetString("EnableConditionCheckBox_Text", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
