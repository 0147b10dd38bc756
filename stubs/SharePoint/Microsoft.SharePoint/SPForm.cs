// Stand-in for Microsoft.SharePoint.SPForm, which no registry serves: a form page of a list (new, edit, display).
namespace Microsoft.SharePoint
{
    public partial class SPForm
    {
        internal SPForm(SPList list, PAGETYPE type, string url)
        {
            ParentList = list;
            Type = type;
            ServerRelativeUrl = url;
        }

        public SPList ParentList { get; private set; }

        public PAGETYPE Type { get; private set; }

        public string ServerRelativeUrl { get; private set; }

        /// <summary>The URL relative to the web.</summary>
        public string Url
        {
            get { return ServerRelativeUrl.Substring(ParentList.ParentWeb.ServerRelativeUrl.TrimEnd('/').Length).TrimStart('/'); }
        }
    }
}
