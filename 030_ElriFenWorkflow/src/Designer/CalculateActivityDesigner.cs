/*
 * Sets up a designer whose configuration dialog is the calculate page and whose body is drawn
 * through the basic activity template. RenderChildren copies the title, the three labels, validity
 * and blank icon URLs onto that template and then renders it, so the template loaded for
 * ControlTemplateName must be a BasicActivityTemplate.
 */
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Web.UI;

namespace ElriFen.Workflow.Designer
{
    internal class CalculateActivityDesigner : ActivityDesignerBase
    {
        public CalculateActivityDesigner()
        {
            ConfigurationUrl = "CalculateActivity.aspx";
        }

        public override string ControlTemplateName
        {
            get
            {
                return "BasicActivityTemplate.ascx";
            }
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // If ControlTemplate is any other type, the as-cast yields null and the next
            // assignment throws NullReferenceException.
            ActivityTemplate.BasicActivityTemplate basicActivityTemplate = ControlTemplate as ActivityTemplate.BasicActivityTemplate;
            basicActivityTemplate.Title = Title;
            basicActivityTemplate.RightText = this.RightLabel;
            basicActivityTemplate.LeftText = this.LeftLabel;
            basicActivityTemplate.BottomText = BottomLabel;
            basicActivityTemplate.ActivityIconUrlNoWarning = "";
            basicActivityTemplate.ActivityIconUrlWithWarning = "";
            basicActivityTemplate.Valid = this.IsValid;
            basicActivityTemplate.RenderControl(writer);
        }
    }
}
