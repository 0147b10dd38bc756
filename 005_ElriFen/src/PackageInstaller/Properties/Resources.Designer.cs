namespace ElriFen.PackageInstaller.Properties {
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up the window's images.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PackageInstaller.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap background {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("background", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap close {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("close", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap closehover {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("closehover", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap closepressdown {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("closepressdown", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap largebutton {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("largebutton", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap largebuttonhover {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("largebuttonhover", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap largebuttonpressdown {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("largebuttonpressdown", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap smallbutton {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smallbutton", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap smallbuttonhover {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smallbuttonhover", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap smallbuttonpressdown {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smallbuttonpressdown", resourceCulture)));
            }
        }
    }
}
