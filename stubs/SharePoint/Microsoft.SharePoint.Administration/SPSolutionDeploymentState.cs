// Stand-in for Microsoft.SharePoint.Administration.SPSolutionDeploymentState, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public enum SPSolutionDeploymentState { NotDeployed = 0, GlobalDeployed = 1, WebApplicationDeployed = 2, GlobalAndWebApplicationDeployed = 3 }
}
