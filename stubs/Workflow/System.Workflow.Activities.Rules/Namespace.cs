// Stand-in for WF3 (System.Workflow.Activities.Rules): the product imports this namespace but uses none of its types;
// this internal type only makes the namespace exist.
namespace System.Workflow.Activities.Rules
{
    internal static class NamespaceMarker
    {
    }
}
