namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.EnableWorkflowJobRes.resx (no Designer file came with the part).
    internal class EnableWorkflowJobRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.EnableWorkflowJobRes", typeof(EnableWorkflowJobRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string JobTitle {
            get { return ResourceManager.GetString("JobTitle", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
