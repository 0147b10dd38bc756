/*
 * Web designer for the loop activity. It sets the dialog height and configuration page and names
 * its .ascx template. At render time it copies its own sub-activities, title, labels and validity
 * into that template before rendering it.
 */
namespace ElriFen.Workflow.Designer
{
    using System;
    using System.Web;
    using System.Web.UI;

    using ElriFen.Workflow.ActivityTemplate;

    /// <summary>
    /// Designer for the Loop Activity
    /// </summary>
    public class LoopActivityDesigner : ActivityDesignerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoopActivityDesigner" /> class.
        /// </summary>
        public LoopActivityDesigner()
        {
            // to Adjust the height of the dialog  ,becauqse IE9 add some space at the bottom
            if (HttpContext.Current.Request.Browser.Browser.ToLower().Equals("ie"))
            {
                // The height is 630 for a browser named 'ie' and 650 otherwise. The constructor
                // reads HttpContext.Current, so it can only run during a live request.
                DialogHeight = 630;
            }
            else
            {
                DialogHeight = 650;
            }

            ConfigurationUrl = "LoopActivity.aspx";
        }

        /// <summary>
        /// Gets the control template path.
        /// </summary>
        public override string ControlTemplateName
        {
            get
            {
                return "LoopActivityTemplate.ascx";
            }
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // ControlTemplate must be a LoopActivityTemplate. Otherwise the cast gives null and
            // the next assignment throws.
            LoopActivityTemplate template = ControlTemplate as LoopActivityTemplate;
            template.SubActivities = this.SubActivities;
            template.Title = this.Title;
            template.RightText = this.RightLabel;
            template.LeftText = this.LeftLabel;
            template.BottomText = this.BottomLabel;
            template.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Loop.png";
            template.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/LoopWithWarnning.png";
            template.Valid = this.IsValid;

            ControlTemplate.RenderControl(writer);
        }
    }
}
