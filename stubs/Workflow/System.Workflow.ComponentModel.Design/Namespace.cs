// Stand-in for WF3 (System.Workflow.ComponentModel.Design): the product imports this namespace but uses none of its types;
// this internal type only makes the namespace exist.
namespace System.Workflow.ComponentModel.Design
{
    internal static class NamespaceMarker
    {
    }
}
