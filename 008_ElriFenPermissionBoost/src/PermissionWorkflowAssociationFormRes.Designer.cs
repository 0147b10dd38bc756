namespace ElriFen.PermissionBoost {
    // Strings of ElriFen.PermissionBoost.PermissionWorkflowAssociationFormRes.resx (no Designer file came with the part).
    internal class PermissionWorkflowAssociationFormRes {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.PermissionWorkflowAssociationFormRes", typeof(PermissionWorkflowAssociationFormRes).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AssociationException {
            get { return ResourceManager.GetString("AssociationException", Culture); }
        }

        internal static string DuplicateWorkflowException {
            get { return ResourceManager.GetString("DuplicateWorkflowException", Culture); }
        }

        internal static string resx {
            get { return ResourceManager.GetString("resx", Culture); }
        }
    }
}
