// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): the item and association of a workflow
// instance, and its history events (items of the association's history list).
using System;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflow
    {
        public SPListItem ParentItem { get; private set; }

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
            Set(history, item, "WorkflowInstance", workflowId.ToString("B"));
            Set(history, item, "WorkflowAssociation", workflow.AssociationId.ToString("B"));
            Set(history, item, "List", workflow.ListId.ToString("B"));
            Set(history, item, "Item", workflow.ItemId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Set(history, item, "Occurred", DateTime.Now.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            Set(history, item, "Event", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture));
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
}
