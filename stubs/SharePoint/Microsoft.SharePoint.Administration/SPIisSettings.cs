// Stand-in for Microsoft.SharePoint.Administration.SPIisSettings, which no registry serves: the IIS settings of a
// zone of a web application (its server binding, from the zone's URL).
using System.Collections.Generic;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPIisSettings
    {
        private readonly SPWebApplication application;
        private readonly SPAlternateUrl url;

        internal SPIisSettings(SPWebApplication application, SPAlternateUrl url)
        {
            this.application = application;
            this.url = url;
        }

        public List<SPServerBinding> ServerBindings
        {
            get { return new List<SPServerBinding> { new SPServerBinding(url.Uri.Port) }; }
        }
    }
}
