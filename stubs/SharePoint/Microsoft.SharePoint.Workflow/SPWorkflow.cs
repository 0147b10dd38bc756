// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): one workflow instance on an item (or a web).
// It is kept as an element
//   <Workflow InstanceId="{guid}" AssociationId="{guid}" TemplateId="{guid}" State="Running" Created="..."
//       SiteId="{guid}" WebId="{guid}" ListId="{guid}" ItemId="1" Author="login" />
// under <Workflows> of the item (or web) element; the running WF3 instance itself lives in memory
// (SPWorkflowHost) while the process runs. History events are items of the association's history list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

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

        /// <summary>
        /// Internal in this stub and true for a Completed, Cancelled or Terminated state; in
        /// SharePoint, IsCompleted is a public property of SPWorkflow.
        /// </summary>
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

        public SPListItem ParentItem { get; private set; }

        /// <summary>
        /// Internal in this stub, while SharePoint's SPWorkflow exposes ParentWeb publicly.
        /// </summary>
        internal SPWeb ParentWeb { get; private set; }

        public SPWorkflowAssociation ParentAssociation
        {
            get
            {
                SPWorkflowAssociation association = null;
                if (ParentItem != null)
                {
                    association = ParentItem.ParentList.WorkflowAssociations[AssociationId];
                    if (association == null && ParentItem.ContentType != null)
                    {
                        association = ParentItem.ContentType.WorkflowAssociations[AssociationId];
                    }
                }
                else if (ParentWeb != null)
                {
                    association = ParentWeb.WorkflowAssociations[AssociationId];
                }
                return association;
            }
        }

        /// <summary>
        /// Internal in this stub and found through the parent association's FindList, while
        /// SharePoint's SPWorkflow has a public HistoryList property.
        /// </summary>
        internal SPList HistoryList
        {
            get
            {
                SPWorkflowAssociation association = ParentAssociation;
                return association == null ? null : association.FindList(ParentWeb, association.HistoryListId, association.HistoryListTitle);
            }
        }

        internal static SPWorkflow Open(XElement xml, SPWeb web, SPListItem item)
        {
            return new SPWorkflow(xml) { ParentWeb = web, ParentItem = item, Save = SPFarm.Local.Save };
        }

        // Adds an item to the history list of the workflow with that instance id (a running one, or one
        // on the items of the web's lists); the list gets the history columns it lacks.
        public static SPListItem CreateHistoryEvent(SPWeb web, Guid workflowId, int eventId, SPUser user, TimeSpan duration, string outcome, string description, string otherData)
        {
            SPWorkflow workflow = SPWorkflowHost.Find(workflowId) ?? Find(web, workflowId);
            if (workflow == null)
            {
                throw new ArgumentException("No workflow " + workflowId.ToString("B") + " in " + web.Url + ".", "workflowId");
            }
            SPList history = workflow.HistoryList;
            if (history == null)
            {
                throw new InvalidOperationException("The workflow " + workflowId.ToString("B") + " has no history list.");
            }
            SPListItem item = history.Items.Add();
            // Every value goes in as a string, and a missing column is added as a Note column,
            // unlike SharePoint's workflow history list, which has typed columns such as a date
            // for Occurred and a number for Event.
            Set(history, item, "WorkflowInstance", workflowId.ToString("B"));
            Set(history, item, "WorkflowAssociation", workflow.AssociationId.ToString("B"));
            Set(history, item, "List", workflow.ListId.ToString("B"));
            Set(history, item, "Item", workflow.ItemId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Set(history, item, "Occurred", DateTime.Now.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            Set(history, item, "Event", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Set(history, item, "User", user == null ? null : user.LoginName);
            Set(history, item, "Duration", duration.ToString());
            Set(history, item, "Outcome", outcome);
            Set(history, item, "Description", description);
            Set(history, item, "Data", otherData);
            item.Update();
            return item;
        }

        private static void Set(SPList list, SPListItem item, string name, string value)
        {
            if (!list.Fields.ContainsField(name))
            {
                list.Fields.Add(name, SPFieldType.Note, false);
            }
            item[name] = value;
        }

        private static SPWorkflow Find(SPWeb web, Guid workflowId)
        {
            string id = workflowId.ToString("B");
            foreach (SPList list in web.Lists)
            {
                foreach (XElement itemXml in list.Xml.Descendants("Item"))
                {
                    foreach (XElement xml in itemXml.Elements("Workflows").Elements("Workflow"))
                    {
                        if (string.Equals((string)xml.Attribute("InstanceId"), id, StringComparison.OrdinalIgnoreCase))
                        {
                            return Open(xml, web, list.GetItemById(int.Parse((string)itemXml.Attribute("ID"), System.Globalization.CultureInfo.InvariantCulture)));
                        }
                    }
                }
            }
            foreach (XElement xml in web.Xml.Elements("Workflows").Elements("Workflow"))
            {
                if (string.Equals((string)xml.Attribute("InstanceId"), id, StringComparison.OrdinalIgnoreCase))
                {
                    return Open(xml, web, null);
                }
            }
            return null;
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

        /// <summary>
        /// Lookup is by position only in this stub; SharePoint's SPWorkflowCollection can also be
        /// indexed by instance id.
        /// </summary>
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
