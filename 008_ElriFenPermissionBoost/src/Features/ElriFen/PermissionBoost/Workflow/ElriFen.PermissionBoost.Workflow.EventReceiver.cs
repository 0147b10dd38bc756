/*
 * Enables this project's permission workflow on every list where it is attached but switched off,
 * when the feature is activated on a site collection. Activation first asks the local web service
 * to copy application content to this server. It then collects the workflow template IDs, which is
 * only ProjectGlobal.PermissionWorkflowId here. Next it walks every web and list and turns on each
 * disabled association built from one of those templates. Failures while copying content or saving
 * an association are caught and ignored.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using System.Collections.Generic;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionBoost.Features.ElriFen.PermissionBoost.Workflow
{
    /// <summary>
    /// This class handles events raised during feature activation.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("a5da06b6-62aa-47d4-9a2a-609276b2cd25")]
    public class PermissionWorkflowEventReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                // Any exception from copying content is discarded, so workflow enabling below
                // still runs.
                SPFarm.Local.Services.GetValue<SPWebService>().ApplyApplicationContentToLocalServer();
            }
            catch
            {
            }

            // Only site-collection-scoped activation has an SPSite parent; for any other scope the
            // cast gives null and nothing is enabled.
            SPSite site = properties.Feature.Parent as SPSite;
            if (site != null)
            {
                List<Guid> workflowIds = new List<Guid>();

                CreateCurrentProjectWorkflowsIds(workflowIds);

                EnableAllWorkflowsInSite(site, workflowIds);
            }
        }

        private static void CreateCurrentProjectWorkflowsIds(List<Guid> workflowIds)
        {
            workflowIds.Add(ProjectGlobal.PermissionWorkflowId);
        }

        private static void EnableAllWorkflowsInSite(SPSite site, List<Guid> workflowTemplateIds)
        {
            SPWeb rootWeb = null;
            SPWebCollection webCollection = site.AllWebs;
            int webCount = webCollection.Count;
            for (int i = 0; i < webCount; i++)
            {
                // Each web from AllWebs is disposed at the end of its own iteration, so only one
                // web is held open at a time.
                using (rootWeb = webCollection[i])
                {
                    EnableAllWorkflowsInWeb(rootWeb, workflowTemplateIds);
                }
            }
        }

        private static void EnableAllWorkflowsInWeb(SPWeb web, List<Guid> workflowTemplateIds)
        {
            SPList list;
            SPWorkflowAssociation association;
            for (int j = 0; j < web.Lists.Count; j++)
            {
                list = web.Lists[j];
                for (int v = 0; v < list.WorkflowAssociations.Count; v++)
                {
                    association = list.WorkflowAssociations[v];
                    // Associations that are already enabled, or that come from other templates,
                    // are left as they are and cause no update call.
                    if (workflowTemplateIds.Contains(association.BaseId) && !association.Enabled)
                    {
                        association.Enabled = true;
                        try
                        {
                            // A failed save is swallowed so the remaining associations, lists and
                            // webs are still processed.
                            list.WorkflowAssociations.Update(association);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
