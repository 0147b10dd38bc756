// Stand-in for Microsoft.SharePoint.SPFieldWorkflowStatus, which no registry serves: the status column a workflow adds to its list.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldWorkflowStatus : SPFieldChoice
    {
        public SPFieldWorkflowStatus(SPFieldCollection fields, string fieldName) : base(fields, "WorkflowStatus", fieldName) { }

        public SPFieldWorkflowStatus(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldWorkflowStatus(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
