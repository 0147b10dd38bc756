// Stand-in for the namespace Microsoft.SharePoint.Publishing.Fields, which no registry serves. The product's files import this
// namespace but use none of its types; the namespace has to exist for their using directives to compile.
namespace Microsoft.SharePoint.Publishing.Fields
{
    internal static class NamespaceMarker
    {
    }
}
