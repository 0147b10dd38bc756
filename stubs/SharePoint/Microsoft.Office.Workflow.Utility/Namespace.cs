// Stand-in for SharePoint (Microsoft.Office.Workflow.Utility): the product imports this namespace but uses none of its
// types; this internal type only makes the namespace exist.
namespace Microsoft.Office.Workflow.Utility
{
    internal static class NamespaceMarker
    {
    }
}
