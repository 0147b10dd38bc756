/*
 * Declares a read-only contract that exposes three things for one activity kind: a designer, a
 * runtime Workflow Foundation activity and an entity Type. Implementers supply all three through
 * getters, with no setters or methods.
 */
using System;
using Microsoft.SharePoint.WorkflowActions;
using System.Runtime.InteropServices;
using ElriFen.Workflow.Designer;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Runtime;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Adapter
{
    [ComVisible(false)]
    public interface IActivityAdapter
    {
        ActivityDesignerBase ActivityDesigner
        {
            get;
        }

        Activity RuntimeActivity
        {
            get;
        }

        Type ActivityEntityType
        {
            get;
        }
    }
}
