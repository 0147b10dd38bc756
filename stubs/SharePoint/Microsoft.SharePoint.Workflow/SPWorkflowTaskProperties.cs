// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): the values of a workflow task to create.
using System;
using System.Collections;

namespace Microsoft.SharePoint.Workflow
{
    [Serializable]
    public class SPWorkflowTaskProperties
    {
        public SPWorkflowTaskProperties()
        {
            ExtendedProperties = new Hashtable();
        }

        public string Title { get; set; }

        public string AssignedTo { get; set; }

        public bool SendEmailNotification { get; set; }

        public Hashtable ExtendedProperties { get; private set; }
    }
}
