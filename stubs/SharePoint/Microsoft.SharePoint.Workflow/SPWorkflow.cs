// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): one workflow instance on an item (or a web).
// It is kept as an element
//   <Workflow InstanceId="{guid}" AssociationId="{guid}" TemplateId="{guid}" State="Running" Created="..."
//       SiteId="{guid}" WebId="{guid}" ListId="{guid}" ItemId="1" Author="login" />
// under <Workflows> of the item (or web) element; the running WF3 instance itself lives in memory
// (SPWorkflowHost) while the process runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflow
    {
        internal SPWorkflow(XElement xml)
        {
            Xml = xml;
        }

        internal XElement Xml { get; private set; }

        // Writes the farm after the state changes; set by whoever read or created the record.
        internal Action Save { get; set; }

        public Guid InstanceId
        {
            get { return GetGuid("InstanceId"); }
        }

        public Guid AssociationId
        {
            get { return GetGuid("AssociationId"); }
        }

        public Guid SiteId
        {
            get { return GetGuid("SiteId"); }
        }

        public Guid WebId
        {
            get { return GetGuid("WebId"); }
        }

        public Guid ListId
        {
            get { return GetGuid("ListId"); }
        }

        public int ItemId
        {
            get
            {
                string value = (string)Xml.Attribute("ItemId");
                return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
            }
        }

        public DateTime Created
        {
            get
            {
                string value = (string)Xml.Attribute("Created");
                return string.IsNullOrEmpty(value) ? DateTime.MinValue : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);
            }
        }

        public SPWorkflowState InternalState
        {
            get
            {
                string value = (string)Xml.Attribute("State");
                return string.IsNullOrEmpty(value) ? SPWorkflowState.None : (SPWorkflowState)Enum.Parse(typeof(SPWorkflowState), value);
            }
        }

        internal bool IsCompleted
        {
            get { return (InternalState & (SPWorkflowState.Completed | SPWorkflowState.Cancelled | SPWorkflowState.Terminated)) != 0; }
        }

        internal string ErrorMessage
        {
            get { return (string)Xml.Attribute("Error"); }
        }

        internal void SetState(SPWorkflowState state, string error)
        {
            Xml.SetAttributeValue("State", state.ToString());
            if (error != null)
            {
                Xml.SetAttributeValue("Error", error);
            }
            if (Save != null)
            {
                Save();
            }
        }

        internal static XElement NewXml(Guid instanceId, SPWorkflowAssociation association)
        {
            return new XElement("Workflow",
                new XAttribute("InstanceId", instanceId.ToString("B")),
                new XAttribute("AssociationId", association.Id.ToString("B")),
                new XAttribute("TemplateId", association.BaseId.ToString("B")),
                new XAttribute("State", SPWorkflowState.NotStarted.ToString()),
                new XAttribute("Created", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local)));
        }

        private Guid GetGuid(string attribute)
        {
            string value = (string)Xml.Attribute(attribute);
            return string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value);
        }
    }

    public class SPWorkflowCollection : IEnumerable<SPWorkflow>
    {
        private readonly List<SPWorkflow> workflows;

        internal SPWorkflowCollection(IEnumerable<SPWorkflow> workflows)
        {
            this.workflows = new List<SPWorkflow>(workflows);
        }

        public int Count
        {
            get { return workflows.Count; }
        }

        public SPWorkflow this[int index]
        {
            get { return workflows[index]; }
        }

        public IEnumerator<SPWorkflow> GetEnumerator()
        {
            return workflows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
