namespace ElriFen.CommonResources {
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up the setup wizard's texts.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonUIString {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommonUIString() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.CommonResources.CommonUIString", typeof(CommonUIString).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to &lt; &amp;Back.
        /// </summary>
        public static string ButtonText_Back {
            get {
                return ResourceManager.GetString("ButtonText_Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Cancel.
        /// </summary>
        public static string ButtonText_Cancel {
            get {
                return ResourceManager.GetString("ButtonText_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Close.
        /// </summary>
        public static string ButtonText_Close {
            get {
                return ResourceManager.GetString("ButtonText_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Next &gt;.
        /// </summary>
        public static string ButtonText_Next {
            get {
                return ResourceManager.GetString("ButtonText_Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column View Permission for Web Services has been successfully installed..
        /// </summary>
        public static string CompletionControl_Information_Installed {
            get {
                return ResourceManager.GetString("CompletionControl_Information_Installed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column View Permission for Web Services has been successfully repaired..
        /// </summary>
        public static string CompletionControl_Information_Repaired {
            get {
                return ResourceManager.GetString("CompletionControl_Information_Repaired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click "Next" to see the status of each server..
        /// </summary>
        public static string CompletionControl_Information_SeeDetails {
            get {
                return ResourceManager.GetString("CompletionControl_Information_SeeDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column View Permission for Web Services has been successfully removed..
        /// </summary>
        public static string CompletionControl_Information_Uninstalled {
            get {
                return ResourceManager.GetString("CompletionControl_Information_Uninstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column View Permission for Web Services has been successfully upgraded..
        /// </summary>
        public static string CompletionControl_Information_Upgraded {
            get {
                return ResourceManager.GetString("CompletionControl_Information_Upgraded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The installer is ready to install Column View Permission for Web Services on your SharePoint server. Click "Next" to start the installation..
        /// </summary>
        public static string ConfirmControl_TopTilte {
            get {
                return ResourceManager.GetString("ConfirmControl_TopTilte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click "Close" to exit..
        /// </summary>
        public static string CoompletionControl_Close {
            get {
                return ResourceManager.GetString("CoompletionControl_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Powered by ElriFen.
        /// </summary>
        public static string InstallerForm_VendorText {
            get {
                return ResourceManager.GetString("InstallerForm_VendorText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Microsoft SharePoint Foundation Web Application service was not found in the farm. Please install SharePoint on your server, then run the setup again..
        /// </summary>
        public static string NoSharePointInstallErrorMessage {
            get {
                return ResourceManager.GetString("NoSharePointInstallErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column View Permission 3.0 or later must be installed in the farm first. Install or upgrade Permission Boost, then run this setup again..
        /// </summary>
        public static string PrerequsitesChecker_PermissionNotUpgraded {
            get {
                return ResourceManager.GetString("PrerequsitesChecker_PermissionNotUpgraded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating the web services on the servers of the farm:.
        /// </summary>
        public static string ProcessControl_Detail {
            get {
                return ResourceManager.GetString("ProcessControl_Detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Column View Permission for Web Services.
        /// </summary>
        public static string ProcessControl_InstallTitle {
            get {
                return ResourceManager.GetString("ProcessControl_InstallTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: done.
        /// </summary>
        public static string ProcessControl_ServerDone {
            get {
                return ResourceManager.GetString("ProcessControl_ServerDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: failed: {1}.
        /// </summary>
        public static string ProcessControl_ServerFailed {
            get {
                return ResourceManager.GetString("ProcessControl_ServerFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details:.
        /// </summary>
        public static string ServerListControl_Detail {
            get {
                return ResourceManager.GetString("ServerListControl_Detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installed.
        /// </summary>
        public static string ServerListControl_Install {
            get {
                return ResourceManager.GetString("ServerListControl_Install", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Needs upgrade.
        /// </summary>
        public static string ServerListControl_NotUpgrade {
            get {
                return ResourceManager.GetString("ServerListControl_NotUpgrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        public static string ServerListControl_ServerColumnHeader {
            get {
                return ResourceManager.GetString("ServerListControl_ServerColumnHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string ServerListControl_StatusColumnHeader {
            get {
                return ResourceManager.GetString("ServerListControl_StatusColumnHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not installed.
        /// </summary>
        public static string ServerListControl_Uninstall {
            get {
                return ResourceManager.GetString("ServerListControl_Uninstall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready to Install.
        /// </summary>
        public static string Title_Confirm {
            get {
                return ResourceManager.GetString("Title_Confirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installation Complete.
        /// </summary>
        public static string Title_InstallComplete {
            get {
                return ResourceManager.GetString("Title_InstallComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upgrade or Remove.
        /// </summary>
        public static string Title_Upgrade {
            get {
                return ResourceManager.GetString("Title_Upgrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Welcome to the Column View Permission for Web Services 3.0 Setup Wizard.
        /// </summary>
        public static string Title_Welcome {
            get {
                return ResourceManager.GetString("Title_Welcome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string Warning_Caption {
            get {
                return ResourceManager.GetString("Warning_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The installer will guide you through the steps required to install Column View Permission for Web Services on your SharePoint server..
        /// </summary>
        public static string WelcomeControl_TopTitle {
            get {
                return ResourceManager.GetString("WelcomeControl_TopTitle", resourceCulture);
            }
        }
    }
}
