namespace ElriFen.License.Resources {
    /// <summary>
    ///   Strongly typed access to the resource ElriFen.License.Resources.DownLoadUserDetailRes (DownLoadUserDetailRes.resx has the texts).
    /// </summary>
    internal class DownLoadUserDetailRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DownLoadUserDetailRes() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.License.Resources.DownLoadUserDetailRes", typeof(DownLoadUserDetailRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string FileHeader_ID {
            get { return ResourceManager.GetString("FileHeader_ID", resourceCulture); }
        }

        internal static string FileHeader_Name {
            get { return ResourceManager.GetString("FileHeader_Name", resourceCulture); }
        }

        internal static string FileHeader_LoginName {
            get { return ResourceManager.GetString("FileHeader_LoginName", resourceCulture); }
        }

        internal static string FileHeader_AddTime {
            get { return ResourceManager.GetString("FileHeader_AddTime", resourceCulture); }
        }
    }
}
