// Stand-in for Microsoft.SharePoint.SPWeb (part of the web controls area): the web parts of a page.
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        public SPLimitedWebPartManager GetLimitedWebPartManager(string pageUrl, PersonalizationScope scope)
        {
            return new SPLimitedWebPartManager(this, pageUrl, scope);
        }
    }
}
