/*
 * Designer for the request-data activity: it points configuration at RequestDataActivity.aspx and
 * renders through the shared basic activity template. RenderChildren expects ControlTemplate to be
 * a BasicActivityTemplate. It copies the title, the three side labels, validity and the normal and
 * warning icon URLs onto that template, then renders it.
 */
using Microsoft.SharePoint;
using System.Web.UI;
using System.Web.UI.WebControls;

using ElriFen.Workflow.ActivityTemplate;

namespace ElriFen.Workflow.Designer
{
    public class RequestDataActivityDesigner : ActivityDesignerBase
    {
        public RequestDataActivityDesigner()
        {
            base.ConfigurationUrl = "RequestDataActivity.aspx";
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
            BasicActivityTemplate basicTemplate = ControlTemplate as BasicActivityTemplate;
            basicTemplate.Title = this.Title;
            basicTemplate.RightText = this.RightLabel;
            basicTemplate.LeftText = this.LeftLabel;
            basicTemplate.BottomText = this.BottomLabel;
            basicTemplate.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/RequestDataActivity.png";
            basicTemplate.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/RequestDataActivityWithWarning.png";
            basicTemplate.Valid = IsValid;

            ControlTemplate.RenderControl(writer);
        }      

    }
}
