/*
 * A property binder that binds an activity's Hashtable-typed dependency properties to
 * "__SPBVariables" on "ROOT", so those properties read that shared table.
 */
using System;
using System.Collections;
using Microsoft.SharePoint.WorkflowActions;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint.Workflow;
namespace ElriFen.Workflow.Runtime
{
    public class WorkflowVariablesBinderAttribute : PropertyBinderAttribute
    {
        public override bool MatchType(Type propertyType)
        {
            // Only properties declared exactly as Hashtable match, and derived types do not.
            return propertyType == typeof(Hashtable);
        }

        public override void Bind(DependencyProperty dependencyProperty, Activity activity)
        {
            activity.SetBinding(dependencyProperty, new ActivityBind("ROOT", "__SPBVariables"));
        }
    }
}
