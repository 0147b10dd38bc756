/*
 * Sets up the designer for a branching activity: its dialog height depends on the requesting
 * browser, its left and right labels come from localized resources, and its body renders through
 * the branch template. RenderChildren passes SubActivities along with the title, labels, two icon
 * URLs and validity before rendering that template.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Web.UI;
using System.Drawing.Design;
using System.Workflow.Activities;

namespace ElriFen.Workflow.Designer
{
    public class ConditionalActivityDesigner : ActivityDesignerBase
    {
        public ConditionalActivityDesigner()
        {
            // The browser name is lowercased and compared with "ie", so IE requests get a height
            // of 590 and every other browser gets 610. Reading HttpContext.Current means the
            // designer can only be built during a web request.
            if (!System.Web.HttpContext.Current.Request.Browser.Browser.ToLower().Equals("ie"))
            {
                this.DialogHeight = 610;
            }
            else
            {
                this.DialogHeight = 590;
            }

            LeftLabel = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.LeftLabel);
            RightLabel = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RightLabel);
            ConfigurationUrl = "ConditionalActivity.aspx";
        }

        public override string ControlTemplateName
        {
            get
            {
                return "BranchActivityTemplate.ascx";
            }
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            ActivityTemplate.BranchActivityTemplate template = ControlTemplate as ActivityTemplate.BranchActivityTemplate;
            template.SubActivities = SubActivities;
            template.Title = Title;
            template.RightText = RightLabel;
            template.LeftText = LeftLabel;
            template.BottomText = BottomLabel;
            template.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Conditional.png";
            template.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/ConditionalWithWarnning.png";
            template.Valid = this.IsValid;
            this.ControlTemplate.RenderControl(writer);
        }

        /// <summary>
        /// Keys looked up through the core resource manager in the constructor to fill the left and
        /// right labels.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string LeftLabel = "Control_ConditionActivityDesigner_LeftLabel";
            public static readonly string RightLabel = "Control_ConditionActivityDesigner_RightLabel";
        }
    }
}
