#pragma warning disable 1591

namespace ElriFen.PermissionBoost {
    
    
    /// <summary>
    ///   Provides access to strongly typed resource strings.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class ViewPermissionControlRes {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Initializes a new instance of the ViewPermissionControlRes class.
        /// </summary>
        internal ViewPermissionControlRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ViewPermissionControlRes", typeof(ViewPermissionControlRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ACCESS.
        /// </summary>
        internal static string AccessHeaderCell_Text {
            get {
                return ResourceManager.GetString("AccessHeaderCell_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ACTION MENU.
        /// </summary>
        internal static string ActionMenuHeaderCell_Text {
            get {
                return ResourceManager.GetString("ActionMenuHeaderCell_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DATA SHEET VIEW.
        /// </summary>
        internal static string EditDataSheetViewHeaderCell_Text {
            get {
                return ResourceManager.GetString("EditDataSheetViewHeaderCell_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FULL ACCESS.
        /// </summary>
        internal static string FullAccess {
            get {
                return ResourceManager.GetString("FullAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INVISIBLE.
        /// </summary>
        internal static string Invisible {
            get {
                return ResourceManager.GetString("Invisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read Only.
        /// </summary>
        internal static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VIEW NAME.
        /// </summary>
        internal static string ViewNameHeaderCell_Text {
            get {
                return ResourceManager.GetString("ViewNameHeaderCell_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VIEW PERMISSION.
        /// </summary>
        internal static string ViewPermissionLabel_Text {
            get {
                return ResourceManager.GetString("ViewPermissionLabel_Text", resourceCulture);
            }
        }
    }
}
