/*
 * Two-value enumeration choosing a Basic or Advanced editor; the file declares only this enum,
 * which uses none of the imported namespaces.
 */
using Microsoft.SharePoint.WorkflowActions;
using System.Workflow.ComponentModel;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint;
using ElriFen.SharePoint;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.Workflow.Runtime;
using System.Workflow.Activities;
using Microsoft.SharePoint.Taxonomy;

namespace ElriFen.Workflow.Model.Activities
{
    public enum EditorType
    {
        Basic,
        Advanced
    }
}
