/*
 * Binds any dependency property whose type is exactly Hashtable to the root activity's
 * __SPBVariablesType member through an ActivityBind; ApprovalParameter names its
 * WorkflowVariablesType property this way.
 */
using System;
using System.Collections;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.Workflow.Runtime
{
    public class WorkflowVariablesTypeBinderAttribute : PropertyBinderAttribute
    {
        public override void Bind(DependencyProperty dependencyProperty, System.Workflow.ComponentModel.Activity activity)
        {
            activity.SetBinding(dependencyProperty, new ActivityBind("ROOT", "__SPBVariablesType"));
        }

        public override bool MatchType(Type propertyType)
        {
            return propertyType == typeof(Hashtable);
        }
    }
}
