// Stand-in for Microsoft.SharePoint.Utilities.SPUtility, which no registry serves.
using System;
using System.IO;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPUtility
    {
        /// <summary>The SharePoint setup folder ("14 hive"): the setting SHAREPOINT_SETUP_PATH, else the folder of this assembly.</summary>
        public static string SetupRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");
                return string.IsNullOrEmpty(root) ? AppDomain.CurrentDomain.BaseDirectory : root;
            }
        }

        public static string GetGenericSetupPath(string subPath)
        {
            return Path.Combine(SetupRoot, (subPath ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
        }
    }
}
