namespace ElriFen.PermissionBoost {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RedirectPageSettingFormRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RedirectPageSettingFormRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.RedirectPageSettingFormRes", typeof(RedirectPageSettingFormRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AllViewUnavailableMessage_DefaultText {
            get {
                return ResourceManager.GetString("AllViewUnavailableMessage_DefaultText", resourceCulture);
            }
        }
        
        internal static string HomePageButtonMessage_DefaultText {
            get {
                return ResourceManager.GetString("HomePageButtonMessage_DefaultText", resourceCulture);
            }
        }
        
        internal static string NextViewButtonMessage_DefaultText {
            get {
                return ResourceManager.GetString("NextViewButtonMessage_DefaultText", resourceCulture);
            }
        }
        
        internal static string pageDescription {
            get {
                return ResourceManager.GetString("pageDescription", resourceCulture);
            }
        }
        
        internal static string PageTitle {
            get {
                return ResourceManager.GetString("PageTitle", resourceCulture);
            }
        }
        
        internal static string PageTitleInArea {
            get {
                return ResourceManager.GetString("PageTitleInArea", resourceCulture);
            }
        }
        
        internal static string RedirectPageSettingDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("RedirectPageSettingDescriptionLabel_Text", resourceCulture);
            }
        }
        
        internal static string RedirectPageSettingTitleLabel_Text {
            get {
                return ResourceManager.GetString("RedirectPageSettingTitleLabel_Text", resourceCulture);
            }
        }
        
        internal static string ViewUnavailableMessage_DefaultText {
            get {
                return ResourceManager.GetString("ViewUnavailableMessage_DefaultText", resourceCulture);
            }
        }
    }
}
