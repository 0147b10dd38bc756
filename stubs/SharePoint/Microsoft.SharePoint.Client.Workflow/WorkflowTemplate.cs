// Stand-in for Microsoft.SharePoint.Client.Workflow, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (The client object model's workflow template.)
namespace Microsoft.SharePoint.Client.Workflow
{
    public partial class WorkflowTemplate
    {
    }
}
