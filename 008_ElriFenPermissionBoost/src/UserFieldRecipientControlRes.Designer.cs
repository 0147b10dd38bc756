namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.UserFieldRecipientControlRes.resx (no Designer file came with the part).
    internal class UserFieldRecipientControlRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.UserFieldRecipientControlRes", typeof(UserFieldRecipientControlRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AdvancedUserFieldNoRadio_Text {
            get { return ResourceManager.GetString("AdvancedUserFieldNoRadio_Text", Culture); }
        }

        internal static string AdvancedUserFieldYesRadio_Text {
            get { return ResourceManager.GetString("AdvancedUserFieldYesRadio_Text", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
