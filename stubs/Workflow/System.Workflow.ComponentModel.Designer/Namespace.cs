// Stand-in for WF3 (System.Workflow.ComponentModel.Designer): the product imports this namespace but uses none of its types;
// this internal type only makes the namespace exist.
namespace System.Workflow.ComponentModel.Designer
{
    internal static class NamespaceMarker
    {
    }
}
