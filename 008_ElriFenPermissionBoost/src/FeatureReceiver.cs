/*
 * On activation and deactivation of a site-scoped feature, pushes web application content to the
 * local server, then writes or removes a workflow id in the root web's property bag. Private
 * helpers build a list of this project's workflow template ids and walk every web and list in a
 * site collection, enabling matching disabled associations.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    public class FeatureReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Property-bag key: activation stores the workflow id under it and deactivation deletes
        /// it, so its presence tells whether the feature is active.
        /// </summary>
        public static readonly string EnableWorkflowKey = "ElriFen_EnablePermissionWorkflow";

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                // Any failure here is swallowed, so the property-bag step below still runs.
                SPFarm.Local.Services.GetValue<SPWebService>().ApplyApplicationContentToLocalServer();
            }
            catch
            {
            }

            // Parent is an SPSite only for a site-scoped feature; for any other scope this is null
            // and nothing is written.
            SPSite site = properties.Feature.Parent as SPSite;

            if (site != null)
            {
                // The Guid is stored as its string form; Update on the next line persists it.
                site.RootWeb.Properties[EnableWorkflowKey] = ProjectGlobal.PermissionWorkflowId.ToString();
                site.RootWeb.Properties.Update();
            }
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPFarm.Local.Services.GetValue<SPWebService>().ApplyApplicationContentToLocalServer();
            }
            catch
            {
            }

            SPSite site = properties.Feature.Parent as SPSite;

            if (site != null)
            {

                // The key is nulled and then removed before Update, so the saved bag no longer
                // holds it.
                site.RootWeb.Properties[EnableWorkflowKey] = null;
                site.RootWeb.Properties.Remove(EnableWorkflowKey);
                site.RootWeb.Properties.Update();
            }
        }

        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }

        /// <summary>
        /// Appends to the caller's list without checking, so calling it twice adds the id twice.
        /// </summary>
        private static void CreateCurrentProjectWorkflowsIds(List<Guid> workflowIds)
        {
            workflowIds.Add(ProjectGlobal.PermissionWorkflowId);
        }
        private static void EnableAllWorkflowsInSite(SPSite site, List<Guid> workflowTemplateIds)
        {
            SPWebCollection webs = site.AllWebs;
            int webCount = webs.Count;
            for (int i = 0; i < webCount; i++)
            {
                // Each web returned by the AllWebs indexer is disposed by the using block before
                // the next index is opened.
                using (SPWeb web = webs[i])
                {
                    EnableAllWorkflowsInWeb(web, workflowTemplateIds);
                }
            }
        }

        private static void EnableAllWorkflowsInWeb(SPWeb web, List<Guid> workflowTemplateIds)
        {
            for (int a = 0; a < web.Lists.Count; a++)
            {
                SPList list = web.Lists[a];
                for (int b = 0; b < list.WorkflowAssociations.Count; b++)
                {
                    SPWorkflowAssociation assoc = list.WorkflowAssociations[b];

                    // Only disabled associations whose BaseId is in the list are changed; enabled
                    // ones are not updated again.
                    if (workflowTemplateIds.Contains(assoc.BaseId) && !assoc.Enabled)
                    {

                        assoc.Enabled = true;
                        // An update failure is swallowed so later associations are still
                        // processed; assoc.Enabled stays true in memory.
                        try
                        {
                            list.UpdateWorkflowAssociation(assoc);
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
