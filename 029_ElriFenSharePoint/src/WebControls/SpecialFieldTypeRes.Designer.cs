namespace ElriFen.SharePoint.WebControls {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SpecialFieldTypeRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SpecialFieldTypeRes() {
        }
        
        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.SharePoint.WebControls.ColumnPicker.Resources.SpecialFieldTypeRes" +
                            "", typeof(SpecialFieldTypeRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   使用此强类型资源类为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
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
        ///   查找类似 List item DispForm url 的本地化字符串。
        /// </summary>
        internal static string ItemDispUrl {
            get {
                return ResourceManager.GetString("ItemDispUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 List item EditForm url 的本地化字符串。
        /// </summary>
        internal static string ItemEditUrl {
            get {
                return ResourceManager.GetString("ItemEditUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 List absolute url 的本地化字符串。
        /// </summary>
        internal static string ListAbsoluteUrl {
            get {
                return ResourceManager.GetString("ListAbsoluteUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 List link 的本地化字符串。
        /// </summary>
        internal static string ListLink {
            get {
                return ResourceManager.GetString("ListLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 List title 的本地化字符串。
        /// </summary>
        internal static string ListTitle {
            get {
                return ResourceManager.GetString("ListTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Me 的本地化字符串。
        /// </summary>
        internal static string Me {
            get {
                return ResourceManager.GetString("Me", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Current time 的本地化字符串。
        /// </summary>
        internal static string Now {
            get {
                return ResourceManager.GetString("Now", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Current date 的本地化字符串。
        /// </summary>
        internal static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Site absolute url 的本地化字符串。
        /// </summary>
        internal static string WebAbsoluteUrl {
            get {
                return ResourceManager.GetString("WebAbsoluteUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Site link 的本地化字符串。
        /// </summary>
        internal static string WebLink {
            get {
                return ResourceManager.GetString("WebLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Site title 的本地化字符串。
        /// </summary>
        internal static string WebTitle {
            get {
                return ResourceManager.GetString("WebTitle", resourceCulture);
            }
        }
    }
}
