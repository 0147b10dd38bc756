/*
 * Draws the approval step on the design surface with the branch template, labelling the approved
 * branch on the left and the rejected branch on the right, and opens ApprovalActivity.aspx to
 * configure it. The constructor reads both labels from the core resources. RenderChildren copies
 * the labels, sub-activities, title, icons and validity into the template before rendering it.
 */
using System.Web.UI;
using ElriFen.Workflow.ActivityTemplate;

namespace ElriFen.Workflow.Designer
{
    /// <summary>
    /// Designer of the approval step: a two-branch shape, approved on the left and rejected on the
    /// right.
    /// </summary>
    public class ApprovalActivityDesigner : ActivityDesignerBase
    {
        public ApprovalActivityDesigner()
        {
            // The labels are looked up by the keys at the bottom. BottomLabel is not set here, so
            // the template gets whatever the base class holds.
            LeftLabel = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.LeftLabel);
            RightLabel = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RightLabel);
            ConfigurationUrl = "ApprovalActivity.aspx";
        }

        public override string ControlTemplateName
        {
            get { return "BranchActivityTemplate.ascx"; }
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // The `as` cast gives null for any template other than BranchActivityTemplate, and the
            // next line would then throw.
            BranchActivityTemplate template = ControlTemplate as BranchActivityTemplate;
            template.SubActivities = SubActivities;
            template.Title = Title;
            template.LeftText = LeftLabel;
            template.RightText = RightLabel;
            template.BottomText = BottomLabel;
            template.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Approval.png";
            template.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/ApprovalWithWarning.png";
            template.Valid = IsValid;
            ControlTemplate.RenderControl(writer);
        }

        private class ResourceKey
        {
            public static readonly string LeftLabel = "Control_ApprovalActivityDesigner_LeftLabel";
            public static readonly string RightLabel = "Control_ApprovalActivityDesigner_RightLabel";
        }
    }
}
