/*
 * Abstract attribute for binding workflow activity properties. A subclass's MatchType reports
 * whether it handles a property's type, and its Bind attaches the corresponding binding to the
 * activity.
 */
using System;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;

namespace ElriFen.Workflow.Runtime
{
    public abstract class PropertyBinderAttribute : Attribute
    {
        public string PropertyName { get; set; }

        public abstract void Bind(DependencyProperty dependencyProperty, Activity activity);

        public abstract bool MatchType(Type propertyType);
    }
}
