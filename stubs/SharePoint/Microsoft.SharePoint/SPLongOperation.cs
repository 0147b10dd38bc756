// Stand-in for Microsoft.SharePoint.SPLongOperation, which no registry serves: a long server operation run inside a
// request. Begin writes the waiting page (with TrailingHTML) to the response; End sends the browser on to the page
// that follows (as SPUtility.Redirect does), in place of the waiting page.
using System;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public partial class SPLongOperation : IDisposable
    {
        private readonly Page page;

        public SPLongOperation(Page page)
        {
            this.page = page;
        }

        public string TrailingHTML { get; set; }

        public void Begin()
        {
            HttpResponse response = page.Response;
            response.Write("<html><body><div class=\"ms-longoperation\">" + (TrailingHTML ?? string.Empty) + "</div></body></html>");
        }

        public void End(string url, SPRedirectFlags flags, HttpContext context, string queryString)
        {
            SPUtility.Redirect(url, flags, context, queryString);
        }

        public void Dispose()
        {
        }
    }
}
