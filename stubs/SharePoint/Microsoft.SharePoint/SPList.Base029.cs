// Stand-in for Microsoft.SharePoint.SPList, which no registry serves: the list's workflow associations, which
// 029's MiscUtility and WorkflowUtility read and update (added by base-029).
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public partial class SPList
    {
        public SPWorkflowAssociationCollection WorkflowAssociations
        {
            get { return new SPWorkflowAssociationCollection(Xml, () => Microsoft.SharePoint.Administration.SPFarm.Local.Save()); }
        }

        public void UpdateWorkflowAssociation(SPWorkflowAssociation association)
        {
            WorkflowAssociations.Update(association);
        }
    }
}
