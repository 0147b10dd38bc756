namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.UploadXMLDialogRes.resx (no Designer file came with the part).
    internal class UploadXMLDialogRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.UploadXMLDialogRes", typeof(UploadXMLDialogRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string CancelButtonValue {
            get { return ResourceManager.GetString("CancelButtonValue", Culture); }
        }

        internal static string OKButtonValue {
            get { return ResourceManager.GetString("OKButtonValue", Culture); }
        }

        internal static string PageTitle {
            get { return ResourceManager.GetString("PageTitle", Culture); }
        }

        internal static string UploadButtonText {
            get { return ResourceManager.GetString("UploadButtonText", Culture); }
        }

        internal static string UploadFileError {
            get { return ResourceManager.GetString("UploadFileError", Culture); }
        }

        internal static string UploadFileLabelText {
            get { return ResourceManager.GetString("UploadFileLabelText", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
