/*
 * Adds an HTTP module registration to the web application's web.config when the feature is
 * activated, and takes it out again on deactivation. Every change carries one owner string, so
 * removal by owner deletes exactly the entries added here. If activation throws, the same removal
 * runs before the exception is rethrown. That way a failed activation leaves no partial change
 * behind.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using ElriFen.ColumnPlus;

namespace ElriFen.CascadedLookup.Features
{
    [Guid("97175b88-6fec-4c82-9046-d58575c38f02")]
    public class ElriFenEventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Name is the XPath that identifies the module node under the given Path. EnsureChildNode
        /// adds the node only when that XPath finds nothing, so repeated activation does not
        /// duplicate it. Owner can refer to the constant declared below because a const is fixed at
        /// compile time, with no field initialization order involved.
        /// </summary>
        private static readonly SPWebConfigModification[] Modifications = new SPWebConfigModification[]{
            new SPWebConfigModification()
            {
                Owner = WebConfigModificationOwner,
                Name = "add[@name='ElriFenColumnPlusModuleForCAL'][@type='ElriFen.ColumnPlus.ColumnPlusModule, ElriFen.ColumnPlus, Version=1.0.1.0, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95'][@preCondition='managedHandler']",
                Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                Path = "configuration/system.webServer/modules",
                Sequence = 0,
                Value = @"<add name='ElriFenColumnPlusModuleForCAL' "
                    + @" type='ElriFen.ColumnPlus.ColumnPlusModule, ElriFen.ColumnPlus, Version=1.0.1.0, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95' "
                    + @" preCondition='managedHandler' />"
            },
        };

        /// <summary>
        /// Owner tag shared by adding and removing. Changing it would leave entries added under the
        /// old tag that deactivation could no longer find.
        /// </summary>
        private const string WebConfigModificationOwner = "ElriFen.CascadedLookupDataAdapter";

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            SPWebApplication webApp;
            try
            {
                ProjectGlobal.SPTracer.WriteTrace("Start feature activating", TraceSeverity.Medium);
                // Only a feature whose parent is a web application makes changes; any other scope
                // makes the cast null and activation does nothing.
                webApp = properties.Feature.Parent as SPWebApplication;

                if (webApp != null)
                {
                    ProjectGlobal.SPTracer.WriteTrace("try to modify the web.config", TraceSeverity.Medium);
                    ElriFenWebConfigManager.AddWebConfigModifications(webApp, Modifications);
                    ProjectGlobal.SPTracer.WriteTrace("modify the web.config succeed", TraceSeverity.Medium);
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.SPTracer.WriteTrace(ex);
                ProjectGlobal.SPTracer.WriteTrace("error happend. try to clean the web.config", TraceSeverity.High);

                webApp = properties.Feature.Parent as SPWebApplication;
                if (webApp != null)
                {
                    ElriFenWebConfigManager.RemoveWebConfigModificationsByOwner(webApp, WebConfigModificationOwner);
                }
                // Rethrowing after cleanup makes the activation fail visibly instead of reporting
                // success with an unchanged web.config.
                throw;
            }
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            ProjectGlobal.SPTracer.WriteTrace("deactivating feature. try to clean the web.config", TraceSeverity.Medium);
            SPWebApplication webApp = properties.Feature.Parent as SPWebApplication;
            if (webApp != null)
            {
                // Removes every modification carrying this owner, including any left by an earlier
                // failed activation.
                ElriFenWebConfigManager.RemoveWebConfigModificationsByOwner(webApp, WebConfigModificationOwner);
            }
            ProjectGlobal.SPTracer.WriteTrace("deactivating feature is succeed", TraceSeverity.Medium);
        }
    }
}
