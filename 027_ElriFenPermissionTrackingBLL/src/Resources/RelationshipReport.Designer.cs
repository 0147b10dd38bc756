namespace ElriFen.PermissionTracking.BLL.Resources
{
    /// <summary>
    /// The texts of the relationship reports (scope security, how a permission is given, account kinds), from the
    /// embedded resource ElriFen.PermissionTracking.BLL.Resources.RelationshipReport.resx.
    /// </summary>
    internal class RelationshipReport
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.PermissionTracking.BLL.Resources.RelationshipReport", typeof(RelationshipReport).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Security_Inherited
        {
            get { return ResourceManager.GetString("Security_Inherited", Culture); }
        }

        internal static string Security_Unique
        {
            get { return ResourceManager.GetString("Security_Unique", Culture); }
        }

        internal static string GivenVia_GivenDirectly
        {
            get { return ResourceManager.GetString("GivenVia_GivenDirectly", Culture); }
        }

        internal static string AccountType_User
        {
            get { return ResourceManager.GetString("AccountType_User", Culture); }
        }

        internal static string AccountType_SharePointGroup
        {
            get { return ResourceManager.GetString("AccountType_SharePointGroup", Culture); }
        }

        internal static string AccountType_DomainGroup
        {
            get { return ResourceManager.GetString("AccountType_DomainGroup", Culture); }
        }
    }
}
