namespace ElriFen.PermissionBoost {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ListFieldRecipientRepeaterControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ListFieldRecipientRepeaterControlRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ListFieldRecipientRepeaterControlRes", typeof(ListFieldRecipientRepeaterControlRes).Assembly);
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
        
        internal static string AddButton_Text {
            get {
                return ResourceManager.GetString("AddButton_Text", resourceCulture);
            }
        }
        
        internal static string DeleteButton_Tooltip {
            get {
                return ResourceManager.GetString("DeleteButton_Tooltip", resourceCulture);
            }
        }
        
        internal static string DeletionConfirm {
            get {
                return ResourceManager.GetString("DeletionConfirm", resourceCulture);
            }
        }
        
        internal static string TitleLabel_Text {
            get {
                return ResourceManager.GetString("TitleLabel_Text", resourceCulture);
            }
        }
    }
}
