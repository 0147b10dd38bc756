// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): starts, lists and ends the workflow instances
// of a site collection. Starting records an SPWorkflow on the item (or web), makes the activation
// properties and runs the template's workflow class through the WF3 stand-in (SPWorkflowHost).
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Workflow
{
    public class SPWorkflowManager : IDisposable
    {
        private readonly SPSite site;

        internal SPWorkflowManager(SPSite site)
        {
            this.site = site;
        }

        // context is the list item, or null (or the web) for a site workflow.
        public SPWorkflow StartWorkflow(object context, SPWorkflowAssociation association, string eventData, SPWorkflowRunOptions runOptions)
        {
            // runOptions is ignored in this stub, so every start goes straight through
            // SPWorkflowHost.Run; SharePoint uses it to choose between a synchronous and an
            // asynchronous start.
            return Start(context as SPListItem, context as SPWeb, association, eventData);
        }

        public SPWorkflow StartWorkflow(SPListItem item, SPWorkflowAssociation association, string eventData, bool isAutoStart)
        {
            return Start(item, null, association, eventData);
        }

        public SPWorkflowCollection GetItemActiveWorkflows(SPListItem item)
        {
            List<SPWorkflow> active = new List<SPWorkflow>();
            foreach (SPWorkflow workflow in item.Workflows)
            {
                if (!workflow.IsCompleted)
                {
                    active.Add(workflow);
                }
            }
            return new SPWorkflowCollection(active);
        }

        public static void CancelWorkflow(SPWorkflow workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException("workflow");
            }
            if (!SPWorkflowHost.Cancel(workflow.InstanceId) && !workflow.IsCompleted)
            {
                workflow.SetState(SPWorkflowState.Cancelled, null);
            }
        }

        public void RemoveWorkflowFromListItem(SPWorkflow workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException("workflow");
            }
            SPWorkflowHost.Cancel(workflow.InstanceId);
            workflow.Xml.Remove();
            SPFarm.Local.Save();
        }

        public void Dispose()
        {
        }

        private SPWorkflow Start(SPListItem item, SPWeb web, SPWorkflowAssociation association, string eventData)
        {
            if (association == null)
            {
                throw new ArgumentNullException("association");
            }
            if (!association.Enabled)
            {
                throw new SPException("The workflow association " + association.Name + " is not enabled.");
            }
            web = item != null ? item.Web : (web ?? association.ParentWeb ?? site.RootWeb);
            SPWorkflowTemplate template = web.WorkflowTemplates[association.BaseId];
            if (template == null)
            {
                throw new SPException("No workflow template " + association.BaseId.ToString("B") + " is installed.");
            }
            Activity root = template.CreateRootActivity(web);

            Guid instanceId = Guid.NewGuid();
            XElement xml = SPWorkflow.NewXml(instanceId, association);
            xml.SetAttributeValue("SiteId", web.Site.ID.ToString("B"));
            xml.SetAttributeValue("WebId", web.ID.ToString("B"));
            xml.SetAttributeValue("Author", web.Site.UserLoginName);
            XElement owner = web.Xml;
            if (item != null)
            {
                xml.SetAttributeValue("ListId", item.ParentList.ID.ToString("B"));
                xml.SetAttributeValue("ItemId", item.ID);
                owner = item.Element;
            }
            XElement container = owner.Element("Workflows");
            if (container == null)
            {
                container = new XElement("Workflows");
                owner.Add(container);
            }
            container.Add(xml);
            SPWorkflow workflow = SPWorkflow.Open(xml, web, item);

            SPWorkflowActivationProperties properties = new SPWorkflowActivationProperties
            {
                WorkflowId = instanceId,
                Workflow = workflow,
                Site = web.Site,
                Web = web,
                List = item == null ? null : item.ParentList,
                Item = item,
                ListId = item == null ? Guid.Empty : item.ParentList.ID,
                ItemId = item == null ? 0 : item.ID,
                TaskList = association.FindList(web, association.TaskListId, association.TaskListTitle),
                HistoryList = association.FindList(web, association.HistoryListId, association.HistoryListTitle),
                AssociationData = association.AssociationData,
                InitiationData = eventData,
                OriginatorUser = web.CurrentUser,
            };
            SPWorkflowHost.Run(workflow, root, properties);
            return workflow;
        }
    }
}
