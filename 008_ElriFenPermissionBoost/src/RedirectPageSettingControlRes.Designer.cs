namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.RedirectPageSettingControlRes.resx (no Designer file came with the part).
    internal class RedirectPageSettingControlRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.RedirectPageSettingControlRes", typeof(RedirectPageSettingControlRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AllViewUnavailableMsgLabel_Text {
            get { return ResourceManager.GetString("AllViewUnavailableMsgLabel_Text", Culture); }
        }

        internal static string EnableRedirectPageCheckBox_Text {
            get { return ResourceManager.GetString("EnableRedirectPageCheckBox_Text", Culture); }
        }

        internal static string HomePageButtonMsgLabel_Text {
            get { return ResourceManager.GetString("HomePageButtonMsgLabel_Text", Culture); }
        }

        internal static string NextViewButtonMsgLabel_Text {
            get { return ResourceManager.GetString("NextViewButtonMsgLabel_Text", Culture); }
        }

        internal static string RedirectPageSettingLabel_Text {
            get { return ResourceManager.GetString("RedirectPageSettingLabel_Text", Culture); }
        }

        internal static string ViewUnavailableMsgLabel_Text {
            get { return ResourceManager.GetString("ViewUnavailableMsgLabel_Text", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
