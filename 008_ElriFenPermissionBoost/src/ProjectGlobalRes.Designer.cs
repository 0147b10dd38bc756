namespace ElriFen.PermissionBoost {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ProjectGlobalRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ProjectGlobalRes() {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ProjectGlobalRes", typeof(ProjectGlobalRes).Assembly);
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
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string ColumnViewFeatureTitle {
            get {
                return ResourceManager.GetString("ColumnViewFeatureTitle", resourceCulture);
            }
        }
        
        internal static string FormPermission_DisplayName {
            get {
                return ResourceManager.GetString("FormPermission_DisplayName", resourceCulture);
            }
        }
        
        internal static string FormPermission_DisplayName1 {
            get {
                return ResourceManager.GetString("FormPermission_DisplayName1", resourceCulture);
            }
        }
        
        internal static string ItemPermission_DisplayName {
            get {
                return ResourceManager.GetString("ItemPermission_DisplayName", resourceCulture);
            }
        }
        
        internal static string ItemPermission_DisplayName1 {
            get {
                return ResourceManager.GetString("ItemPermission_DisplayName1", resourceCulture);
            }
        }
        
        internal static string ItemPermissionFeatureTitle {
            get {
                return ResourceManager.GetString("ItemPermissionFeatureTitle", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string PermissionBatchFeatureTitle {
            get {
                return ResourceManager.GetString("PermissionBatchFeatureTitle", resourceCulture);
            }
        }
        
        internal static string ViewPermission_DisplayName {
            get {
                return ResourceManager.GetString("ViewPermission_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewPermission_DisplayName1 {
            get {
                return ResourceManager.GetString("ViewPermission_DisplayName1", resourceCulture);
            }
        }
    }
}
