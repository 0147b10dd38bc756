/*
 * Runs a state-machine workflow that applies item permissions to the item it is started on. The
 * designer orders the steps: activation, then the permission code activity, then the move to the
 * completed state. Activation parses the association data into the permissionSetting field, and
 * SetItemPermissions relies on that field being filled by then.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using ElriFen.PermissionBoost;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;

namespace ElriFen.PermissionBoost
{
    public sealed partial class PermissionWorkflow : StateMachineWorkflowActivity
    {
        public PermissionWorkflow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bound by the designer to the activation activity's workflow properties, so it carries
        /// the item and association data once activation fires.
        /// </summary>
        public SPWorkflowActivationProperties workflowProperties = new SPWorkflowActivationProperties();
        private PermissionSetting permissionSetting;

        /// <summary>
        /// Parse errors are discarded here, which leaves permissionSetting null, so the later
        /// permission step does nothing.
        /// </summary>
        private void onWorkflowActivated_Invoked_1(object sender, ExternalDataEventArgs e)
        {
            try
            {
                ParseWorkflowAssociation();
            }
            catch
            {
            }
        }

        private void SetPermissionActivity_ExecuteCode(object sender, EventArgs e)
        {
            try
            {
                SetItemPermissions();
            }
            catch
            {
                // Rethrows with the original stack, so a failed assignment reaches the workflow
                // runtime.
                throw;
            }
        }
        /// <summary>
        /// parse the workflow association data
        /// </summary>
        private void ParseWorkflowAssociation()
        {
            PermissionAssociationDataV1 associationDataV1 = PermissionAssociationDataV1.Deserialize(workflowProperties.AssociationData);
            if (associationDataV1 == null)
            {
                associationDataV1 = new PermissionAssociationDataV1();
            }
            // A deserialised PermissionSetting2 is used as is; otherwise
            // UpdateItemPermissionSetting builds the setting from the association data.
            if (associationDataV1.PermissionSetting2 != null)
            {
                permissionSetting = associationDataV1.PermissionSetting2;
            }
            else
            {
                permissionSetting = associationDataV1.UpdateItemPermissionSetting();
            }
        }
        /// <summary>
        /// set item permissions
        /// </summary>
        private void SetItemPermissions()
        {
            if (permissionSetting != null)
            {
                // Folders are skipped; only non-folder items receive permissions.
                if (workflowProperties.Item.FileSystemObjectType != SPFileSystemObjectType.Folder)
                {
                    PermissionAssigner.AssignPermissionToItem(this.workflowProperties.Item, permissionSetting);
                }
            }
        }
    }
}
