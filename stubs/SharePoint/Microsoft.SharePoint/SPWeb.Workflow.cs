// Stand-in for SharePoint (Microsoft.SharePoint), workflow area: site workflow associations and the
// workflow templates of the farm (see SPWorkflowTemplate for their element in the farm file).
using System;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        public SPWorkflowAssociationCollection WorkflowAssociations
        {
            get { return new SPWorkflowAssociationCollection(Xml, SPFarm.Local.Save) { ParentWeb = this }; }
        }

        public SPWorkflowTemplateCollection WorkflowTemplates
        {
            get { return new SPWorkflowTemplateCollection(SPFarm.Local.Xml.Element("WorkflowTemplates")); }
        }
    }
}
