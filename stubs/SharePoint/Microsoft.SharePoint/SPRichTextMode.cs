// Stand-in for Microsoft.SharePoint.SPRichTextMode, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPRichTextMode { Compatible = 0, FullHtml = 1, HtmlAsIs = 2 }
}
