namespace ElriFen.PermissionBoost
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PermissionPartControlRes {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PermissionPartControlRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionPartControlRes", typeof(PermissionPartControlRes).Assembly);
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
        
        internal static string EnablePartDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("EnablePartDescriptionLabel_Text", resourceCulture);
            }
        }
        
        internal static string EnablePartTitleLabel_Text {
            get {
                return ResourceManager.GetString("EnablePartTitleLabel_Text", resourceCulture);
            }
        }
        
        internal static string EnablePermissionCheckBox_Text {
            get {
                return ResourceManager.GetString("EnablePermissionCheckBox_Text", resourceCulture);
            }
        }
        
        internal static string ExcludePeopleDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("ExcludePeopleDescriptionLabel_Text", resourceCulture);
            }
        }
        
        internal static string ExcludePeopleTitleLabel_Text {
            get {
                return ResourceManager.GetString("ExcludePeopleTitleLabel_Text", resourceCulture);
            }
        }
        
        internal static string IncludePeopleDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("IncludePeopleDescriptionLabel_Text", resourceCulture);
            }
        }
        
        internal static string IncludePeopleTitleLabel_Text {
            get {
                return ResourceManager.GetString("IncludePeopleTitleLabel_Text", resourceCulture);
            }
        }
        
        internal static string PartNameDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("PartNameDescriptionLabel_Text", resourceCulture);
            }
        }
        
        internal static string PartNameTipLabel_Text {
            get {
                return ResourceManager.GetString("PartNameTipLabel_Text", resourceCulture);
            }
        }
        
        internal static string PartNameTitleLabel_Text {
            get {
                return ResourceManager.GetString("PartNameTitleLabel_Text", resourceCulture);
            }
        }
        
        internal static string PartNameValidator_ErrorMessage {
            get {
                return ResourceManager.GetString("PartNameValidator_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string PartNameValidator_ErrorMessage1 {
            get {
                return ResourceManager.GetString("PartNameValidator_ErrorMessage1", resourceCulture);
            }
        }
        
        internal static string PermissionSettingDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("PermissionSettingDescriptionLabel_Text", resourceCulture);
            }
        }
        
        internal static string PermissionSettingDescriptionLabel_Text1 {
            get {
                return ResourceManager.GetString("PermissionSettingDescriptionLabel_Text1", resourceCulture);
            }
        }
        
        internal static string PermissionSettingDescriptionLabel_Text2 {
            get {
                return ResourceManager.GetString("PermissionSettingDescriptionLabel_Text2", resourceCulture);
            }
        }
        
        internal static string PermissionSettingTitleLabel_Text {
            get {
                return ResourceManager.GetString("PermissionSettingTitleLabel_Text", resourceCulture);
            }
        }
        
        internal static string SelectExcludePeopleLabel_Text {
            get {
                return ResourceManager.GetString("SelectExcludePeopleLabel_Text", resourceCulture);
            }
        }
    }
}
