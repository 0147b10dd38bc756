/*
 * Supplies the designer for a delay activity. The constructor sets the settings dialog page, the
 * initial valid state and the dialog height. CreateDefaultSetting gives the starting delay, and
 * RenderChildren copies the labels, icon and valid state onto the shared basic template before it
 * renders.
 */
using ElriFen.Workflow.ActivityTemplate;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Workflow.Designer
{
    public class DelayActivityDesigner : ActivityDesignerBase
    {
        public DelayActivityDesigner()
        {
            this.ConfigurationUrl = "DelayActivity.aspx";
            this.IsValid = true;
            this.DialogHeight = 250;
        }

        public override string ControlTemplateName
        {
            get { return "BasicActivityTemplate.ascx"; }
        }

        /// <summary>
        /// Zero days, zero hours and five minutes, built as a new object on every call.
        /// </summary>
        public override object CreateDefaultSetting()
        {
            return new Model.Activities.DelayParameter() { Days = 0, Hours = 0, Minutes = 5 };
        }

        /// <summary>
        /// Relies on ControlTemplate being a BasicActivityTemplate, because the as cast yields null
        /// for any other type; the values are copied again on every render.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            var template = ControlTemplate as BasicActivityTemplate;
            template.Title = this.Title;
            template.RightText = this.RightLabel;
            template.LeftText = this.LeftLabel;
            template.BottomText = this.BottomLabel;
            template.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Delay.png";
            template.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Delay.png";
            template.Valid = this.IsValid;

            ControlTemplate.RenderControl(writer);
        }
    }
}
