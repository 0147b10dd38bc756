// Stand-in for Microsoft.SharePoint.WebPartPages.WebPart (Calendar Rollup's part): the title a web part shows.
// Mono's ASP.NET answers "Untitled" for every web part; SharePoint shows the web part's Title.
namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPart
    {
        public new string DisplayTitle
        {
            get { return string.IsNullOrEmpty(Title) ? base.DisplayTitle : Title; }
        }
    }
}
