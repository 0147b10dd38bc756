// The product's code spells the reader two ways; both names are this one type.
global using PRIBENIXResourceReader = ElriFen.SharePoint.SPBResourceReader;

using System.Globalization;
using System.Resources;

namespace ElriFen.SharePoint
{
    /// <summary>
    /// Reads the texts of one resource file of the products. A resource file is a .resx in a part's folder,
    /// built into the product assembly under its file name ("ElriFen.Workflow.ExpressionRes.resx" is the
    /// resource "ElriFen.Workflow.ExpressionRes"); a language's texts are in "name.xx-XX.resx" beside it,
    /// and the neutral file answers for a language that has none.
    /// </summary>
    public class SPBResourceReader
    {
        private readonly ResourceManager resources;
        private readonly uint lcid;

        public SPBResourceReader(string resourceName, uint lcid)
        {
            ResourceName = resourceName;
            this.lcid = lcid;
            resources = new ResourceManager(resourceName, typeof(SPBResourceReader).Assembly);
        }

        public string ResourceName { get; private set; }

        /// <summary>
        /// The text of the key in the reader's language; null when the file has no such key.
        /// </summary>
        public string GetText(string key)
        {
            return GetText(key, lcid);
        }

        public string GetText(string key, uint lcid)
        {
            return resources.GetString(key, GetCulture(lcid));
        }

        private static CultureInfo GetCulture(uint lcid)
        {
            try
            {
                return CultureInfo.GetCultureInfo((int)lcid);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
