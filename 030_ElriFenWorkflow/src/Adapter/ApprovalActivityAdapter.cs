/*
 * Supplies what an approval step needs: a designer for editing it, a workflow activity that runs
 * it, and ApprovalParameter as the type that holds its settings. Each of the two object properties
 * builds a new instance on every read, so no caller shares a designer or activity with another.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using ElriFen.Workflow.Runtime.Activities;

namespace ElriFen.Workflow.Adapter
{
    internal class ApprovalActivityAdapter:IActivityAdapter
    {
        #region IActivityAdapter 成员

        public ActivityDesignerBase ActivityDesigner
        {
            get 
            {
                return new ApprovalActivityDesigner();
            }
        }

        public Activity RuntimeActivity
        {
            get 
            {
                return new ApprovalActivity();
            }
        }

        public Type ActivityEntityType
        {
            get { return typeof(ApprovalParameter); }
        }

        #endregion
    }
}
