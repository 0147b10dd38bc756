using System.IO;
using System.Xml;

namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// A product's setup program carries the version of the solution it installs in its
    /// configuration file (setup.exe.config): appSettings key SolutionVersion.
    /// </summary>
    internal static class SolutionConfigUtility
    {
        private const string VersionKey = "SolutionVersion";

        /// <summary>
        /// setup is the setup program's path, with any arguments after a "/". Empty when the
        /// configuration file or the key is missing.
        /// </summary>
        public static string GetSolutionVersion(string setup)
        {
            string fileName = setup;
            if (fileName.IndexOf("/") > 0)
            {
                fileName = fileName.Substring(0, fileName.IndexOf("/")).Trim();
            }

            string configFile = fileName + ".config";
            if (!File.Exists(configFile))
            {
                return string.Empty;
            }

            XmlDocument document = new XmlDocument();
            document.Load(configFile);
            XmlElement setting = document.SelectSingleNode(
                string.Format("/configuration/appSettings/add[@key='{0}']", VersionKey)) as XmlElement;
            return setting == null ? string.Empty : setting.GetAttribute("value");
        }
    }
}
