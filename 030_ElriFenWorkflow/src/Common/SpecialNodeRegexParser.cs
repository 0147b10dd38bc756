/*
 * Subclasses the workflow activation-properties handler and passes a special picker formatter to
 * the base constructor. CalculateValue returns the base handler's value unchanged, so node values
 * come out exactly as in the base.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using ElriFen.Workflow.Model.Activities;
using Condition = ElriFen.SharePoint.WebControls.Condition;

namespace ElriFen.Workflow.Common
{
    public class SpecialNodeRegexParser : SPWorkflowActivationPropertiesHandler
    {
        public SpecialNodeRegexParser(SPWorkflowActivationProperties activationProperty, SpecialPickerItemFormater formatter)
            : base(activationProperty, formatter)
        {
        }


        public override object CalculateValue(Node node)
        {
            return base.CalculateValue(node);

        }
    }
}
