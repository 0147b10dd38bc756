/*
 * Binds dependency properties of type SPWorkflowActivationProperties to the __initParams member of
 * the activity named ROOT.
 */
using System;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;

namespace ElriFen.Workflow.Runtime
{
    public class WorkflowPropertiesBinderAttribute : PropertyBinderAttribute
    {
        public override void Bind(DependencyProperty dependencyProperty, Activity activity)
        {
            activity.SetBinding(dependencyProperty, new ActivityBind("ROOT", "__initParams"));

        }

        public override bool MatchType(Type propertyType)
        {
            // The exact type comparison means a subclass of SPWorkflowActivationProperties does
            // not match.
            return propertyType == typeof(SPWorkflowActivationProperties);
        }

    }
}
