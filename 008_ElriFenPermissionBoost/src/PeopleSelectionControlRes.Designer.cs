namespace ElriFen.PermissionBoost {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class PeopleSelectionControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal PeopleSelectionControlRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PeopleSelectionControlRes", typeof(PeopleSelectionControlRes).Assembly);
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
        
        internal static string AllowAnonymousCheckBox_Exclude_Text {
            get {
                return ResourceManager.GetString("AllowAnonymousCheckBox_Exclude_Text", resourceCulture);
            }
        }
        
        internal static string AllowAnonymousCheckBox_Include_Text {
            get {
                return ResourceManager.GetString("AllowAnonymousCheckBox_Include_Text", resourceCulture);
            }
        }
        
        internal static string AnonymousRecipientLabel_Text {
            get {
                return ResourceManager.GetString("AnonymousRecipientLabel_Text", resourceCulture);
            }
        }
        
        internal static string ListFieldRecipientLabel_Text {
            get {
                return ResourceManager.GetString("ListFieldRecipientLabel_Text", resourceCulture);
            }
        }
        
        internal static string ListFieldRecipientRepeaterLabel_Text {
            get {
                return ResourceManager.GetString("ListFieldRecipientRepeaterLabel_Text", resourceCulture);
            }
        }
        
        internal static string PeopleRecipientLabel_Text {
            get {
                return ResourceManager.GetString("PeopleRecipientLabel_Text", resourceCulture);
            }
        }
        
        internal static string PeopleTypeRadio_Text1 {
            get {
                return ResourceManager.GetString("PeopleTypeRadio_Text1", resourceCulture);
            }
        }
        
        internal static string PeopleTypeRadio_Text2 {
            get {
                return ResourceManager.GetString("PeopleTypeRadio_Text2", resourceCulture);
            }
        }
        
        internal static string SelectAllLabel_Text {
            get {
                return ResourceManager.GetString("SelectAllLabel_Text", resourceCulture);
            }
        }
        
        internal static string SelectFollowingLabel_Text {
            get {
                return ResourceManager.GetString("SelectFollowingLabel_Text", resourceCulture);
            }
        }
        
        internal static string SelectPeopleTypeLabel_Text {
            get {
                return ResourceManager.GetString("SelectPeopleTypeLabel_Text", resourceCulture);
            }
        }
        
        internal static string UserFieldRecipientLabel_Text {
            get {
                return ResourceManager.GetString("UserFieldRecipientLabel_Text", resourceCulture);
            }
        }
    }
}
