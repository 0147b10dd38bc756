/*
 * Links the send-mail workflow step to its designer, its runtime activity and its
 * SendEmailParameter settings type. Each read of ActivityDesigner or RuntimeActivity builds a new
 * object, so callers never share an instance.
 */
using System;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Adapter
{
    /// <summary>Pairs the send-mail step's designer, runtime activity and settings type.</summary>
    public class SendEmailActivityAdapter : IActivityAdapter
    {
        public ActivityDesignerBase ActivityDesigner
        {
            get { return new SendEmailActivityDesigner(); }
        }

        public Activity RuntimeActivity
        {
            get { return new ElriFen.Workflow.Runtime.Activities.SendEmailActivity(); }
        }

        public Type ActivityEntityType
        {
            get { return typeof(SendEmailParameter); }
        }
    }
}
