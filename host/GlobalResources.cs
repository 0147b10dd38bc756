// SharePoint's global resources (GetGlobalResourceObject("dlcpolicy", key) and the like), a web application's
// App_GlobalResources in SharePoint. Mono never finishes compiling a web root's App_GlobalResources, so the web.config's
// resource provider reads the .resx files where SPUtility reads SharePoint's resources (the setup folder's Resources);
// a key no file holds is null, as ASP.NET answers.
using System.Globalization;
using System.Resources;
using System.Web.Compilation;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Host
{
    public class GlobalResources : ResourceProviderFactory
    {
        public override IResourceProvider CreateGlobalResourceProvider(string classKey)
        {
            return new Provider(classKey);
        }

        // Pages with local resources (App_LocalResources) are not served.
        public override IResourceProvider CreateLocalResourceProvider(string virtualPath)
        {
            return new Provider(null);
        }

        private class Provider : IResourceProvider
        {
            private readonly string file;

            public Provider(string file)
            {
                // Mono names the class of a global resource file "Resources.<file>".
                this.file = file != null && file.StartsWith("Resources.") ? file.Substring("Resources.".Length) : file;
            }

            public object GetObject(string resourceKey, CultureInfo culture)
            {
                if (file == null)
                    return null;
                string reference = "$Resources:" + file + "," + resourceKey;
                string text = SPUtility.GetLocalizedString(reference, null, (uint)(culture ?? CultureInfo.CurrentUICulture).LCID);
                return text == reference ? null : text;
            }

            public IResourceReader ResourceReader
            {
                get { return null; }
            }
        }
    }
}
