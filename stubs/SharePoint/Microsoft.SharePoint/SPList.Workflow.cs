// Stand-in for SharePoint (Microsoft.SharePoint), workflow area: the workflow associations of a list.
using System;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public partial class SPList
    {
        public SPWorkflowAssociationCollection WorkflowAssociations
        {
            get { return new SPWorkflowAssociationCollection(Xml, SPFarm.Local.Save) { ParentWeb = ParentWeb, ParentList = this }; }
        }

        public SPWorkflowAssociation AddWorkflowAssociation(SPWorkflowAssociation associationTemplate)
        {
            return WorkflowAssociations.Add(associationTemplate);
        }

        public void UpdateWorkflowAssociation(SPWorkflowAssociation association)
        {
            WorkflowAssociations.Update(association);
        }
    }
}
