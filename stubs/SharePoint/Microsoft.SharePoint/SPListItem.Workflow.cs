// Stand-in for SharePoint (Microsoft.SharePoint), workflow area: the workflow instances of an item
// (<Workflows><Workflow .../></Workflows> in the item's element; see SPWorkflow).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public partial class SPListItem
    {
        public SPWorkflowCollection Workflows
        {
            get
            {
                List<SPWorkflow> workflows = new List<SPWorkflow>();
                XElement container = Element.Element("Workflows");
                if (container != null)
                {
                    foreach (XElement xml in container.Elements("Workflow"))
                    {
                        workflows.Add(SPWorkflow.Open(xml, Web, this));
                    }
                }
                return new SPWorkflowCollection(workflows);
            }
        }
    }
}
