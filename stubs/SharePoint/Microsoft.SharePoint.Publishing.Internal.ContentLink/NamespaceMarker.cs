// Stand-in for the namespace Microsoft.SharePoint.Publishing.Internal.ContentLink, which no registry serves. The product's files import this
// namespace but use none of its types; the namespace has to exist for their using directives to compile.
namespace Microsoft.SharePoint.Publishing.Internal.ContentLink
{
    internal static class NamespaceMarker
    {
    }
}
