namespace ElriFen.EnterpriseSolution.BLL.Resources
{
    /// <summary>
    /// The texts 017's licence module shows, from the embedded resource
    /// ElriFen.EnterpriseSolution.BLL.Resources.DomainResource.resx.
    /// </summary>
    internal class DomainResource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ElriFen.EnterpriseSolution.BLL.Resources.DomainResource", typeof(DomainResource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string DateTime_None
        {
            get { return ResourceManager.GetString("DateTime_None", Culture); }
        }

        internal static string DateTime_Never
        {
            get { return ResourceManager.GetString("DateTime_Never", Culture); }
        }

        internal static string ServerAmount_None
        {
            get { return ResourceManager.GetString("ServerAmount_None", Culture); }
        }
    }
}
