// Stand-in for SharePoint's workflow host: item events start the associations set to start on create or
// change, and wake the instances waiting for a change or deletion of the item. The item event code of the
// SharePoint stand-in calls OnItemEvent after an item is added, updated or deleted.
using System;

namespace Microsoft.SharePoint.Workflow
{
    internal static partial class SPWorkflowHost
    {
        [ThreadStatic]
        private static int runningHere;

        internal static void OnItemEvent(SPListItem item, string eventName)
        {
            if (item == null)
            {
                return;
            }
            switch (eventName)
            {
                case "ItemAdded":
                    AutoStart(item, false);
                    break;
                case "ItemUpdated":
                    ItemEvent(item.ParentList.ID, item.ID, "OnItemChanged");
                    AutoStart(item, true);
                    break;
                case "ItemDeleted":
                    ItemEvent(item.ParentList.ID, item.ID, "OnItemDeleted");
                    break;
            }
        }

        // Changes a workflow makes to items while it runs start no further workflows.
        private static void AutoStart(SPListItem item, bool onChange)
        {
            if (runningHere > 0)
            {
                return;
            }
            runningHere++;
            try
            {
                SPWorkflowManager manager = item.Web.Site.WorkflowManager;
                SPWorkflowCollection active = manager.GetItemActiveWorkflows(item);
                foreach (SPWorkflowAssociation association in item.ParentList.WorkflowAssociations)
                {
                    if (!association.Enabled || !(onChange ? association.AutoStartChange : association.AutoStartCreate))
                    {
                        continue;
                    }
                    bool started = false;
                    foreach (SPWorkflow workflow in active)
                    {
                        started |= workflow.AssociationId == association.Id;
                    }
                    if (!started)
                    {
                        manager.StartWorkflow(item, association, association.AssociationData, true);
                    }
                }
            }
            finally
            {
                runningHere--;
            }
        }
    }
}
