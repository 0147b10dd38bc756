/*
 * Designer for the delay activity, which draws itself with the shared basic activity template and
 * a delay icon. Its settings dialog is DelayActivity.aspx with a height of 250, and a new delay
 * defaults to five minutes.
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
            // Always returns this template name, so the base ControlTemplate getter loads this
            // file whatever name was set.
            get { return "BasicActivityTemplate.ascx"; }
        }

        public override object CreateDefaultSetting()
        {
            // A new delay waits 0 days, 0 hours and 5 minutes.
            return new Model.Activities.DelayParameter() { Days = 0, Hours = 0, Minutes = 5 };
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // The cast relies on the template file being a BasicActivityTemplate; the labels and
            // validity are copied onto it before it renders.
            var c = ControlTemplate as BasicActivityTemplate;
            c.Title = this.Title;
            c.RightText = this.RightLabel;
            c.LeftText = this.LeftLabel;
            c.BottomText = this.BottomLabel;
            c.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Delay.png";
            c.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Delay.png";
            c.Valid = this.IsValid;

            ControlTemplate.RenderControl(writer);
        }
    }
}
