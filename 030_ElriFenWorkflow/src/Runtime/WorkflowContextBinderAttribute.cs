/*
 * Binds dependency properties of type WorkflowContext to the __context member of the activity
 * named ROOT.
 */
using System;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;

namespace ElriFen.Workflow.Runtime
{
    public class WorkflowContextBinderAttribute : PropertyBinderAttribute
    {
        public override void Bind(DependencyProperty dependencyProperty, Activity activity)
        {
            // ActivityBind takes an activity name and a member path, so at runtime the property
            // reads ROOT's __context.
            activity.SetBinding(dependencyProperty, new ActivityBind("ROOT", "__context"));

        }

        public override bool MatchType(Type propertyType)
        {
            return propertyType == typeof(WorkflowContext);
        }

    }
}
