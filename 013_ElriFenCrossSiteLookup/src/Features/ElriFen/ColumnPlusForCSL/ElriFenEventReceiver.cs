using System;
using Microsoft.SharePoint.Administration;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using ElriFen.ColumnPlus;

namespace ElriFen.CrossSiteLookup.Features.ElriFen.ColumnPlusForCSL
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("ddc089d2-d54f-4516-97bc-a3de5c6e7589")]
    public class ElriFenEventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Every entry is tagged with this owner; removal on failure and on deactivation deletes by
        /// owner, so it must stay the same between activation and deactivation.
        /// </summary>
        private const string  WebConfigModificationOwner = "ElriFen.CrossSiteLookupDataAdapter";

        private static readonly SPWebConfigModification[] Modifications = new SPWebConfigModification[] 
        {
            new SPWebConfigModification()
            {
                // The Name XPath must pick out exactly the node Value creates, with the same
                // attributes, or EnsureChildNode cannot find its own entry and adds duplicates.
                Owner = WebConfigModificationOwner,
                Name = "add[@name='ElriFenColumnPlusModuleForCSL'][@type='ElriFen.ColumnPlus.ColumnPlusModule, ElriFen.ColumnPlus, Version=1.0.0.0, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95'][@preCondition='managedHandler']",
                Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                Path  = "configuration/system.webServer/modules",                
                Sequence=0,
                Value="<add name='ElriFenColumnPlusModuleForCSL'  type='ElriFen.ColumnPlus.ColumnPlusModule, ElriFen.ColumnPlus, Version=1.0.0.0, Culture=neutral, PublicKeyToken=15fd9ef9a2ec3a95'  preCondition='managedHandler' />"
            }
            
        };
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                ProjectGlobal.SPTracer.WriteTrace("Start feature activating", Microsoft.SharePoint.Administration.TraceSeverity.Medium);

                // Get the web application in which the feature is activating
                SPWebApplication parentWebApp = properties.Feature.Parent as SPWebApplication;

                // Only web-application-scoped activation edits web.config; any other parent does
                // nothing.
                if (parentWebApp != null)
                {
                    //try to modify web.config
                    ProjectGlobal.SPTracer.WriteTrace("try to modify the web.config", Microsoft.SharePoint.Administration.TraceSeverity.Medium);                    
                    ElriFenWebConfigManager.AddWebConfigModifications(parentWebApp, Modifications);
                    ProjectGlobal.SPTracer.WriteTrace("modify the web.config succeed", Microsoft.SharePoint.Administration.TraceSeverity.Medium);
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.SPTracer.WriteTrace(ex);
                //Oops! There is something wrong.We have to restore
                //Delete all web.config modifications
                ProjectGlobal.SPTracer.WriteTrace("error happend. try to clean the web.config", Microsoft.SharePoint.Administration.TraceSeverity.High);                
                // Rolls back partly applied entries by owner, then rethrows so activation
                // fails when the module was not added.
                SPWebApplication parentWebApp = properties.Feature.Parent as SPWebApplication;
                if(parentWebApp!=null)
                {
                    ElriFenWebConfigManager.RemoveWebConfigModificationsByOwner(parentWebApp, WebConfigModificationOwner);
                }
                throw;
            }
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            ProjectGlobal.SPTracer.WriteTrace("deactivating feature. try to clean the web.config", Microsoft.SharePoint.Administration.TraceSeverity.Medium);
            // Get the web application in which the feature is deactivating
            SPWebApplication parentWebApp = properties.Feature.Parent as SPWebApplication;
            if (parentWebApp != null)
            {
                ElriFenWebConfigManager.RemoveWebConfigModificationsByOwner(parentWebApp, WebConfigModificationOwner);
            }
            ProjectGlobal.SPTracer.WriteTrace("deactivating feature is succeed", Microsoft.SharePoint.Administration.TraceSeverity.Medium);
        }
    }
}
