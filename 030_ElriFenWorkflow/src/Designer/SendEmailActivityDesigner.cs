/*
 * Designer for the send-email step. It picks the configuration dialog height from the requesting
 * browser and points at SendEmailActivity.aspx. It renders through BasicActivityTemplate.ascx,
 * copying its labels, its validity and the two email icon paths onto that template before
 * rendering it.
 */
using System;
using System.Web.UI;

namespace ElriFen.Workflow.Designer
{
    public class SendEmailActivityDesigner : ActivityDesignerBase
    {
        public SendEmailActivityDesigner()
        {
            // Needs a live HttpContext; only a browser name of "IE", in any letter case, gets 550,
            // and every other browser gets 610.
            if (System.Web.HttpContext.Current.Request.Browser.Browser.ToLower().Equals("ie"))
            {
                this.DialogHeight = 550;
            }
            else
            {
                this.DialogHeight = 610;
            }

            this.ConfigurationUrl = "SendEmailActivity.aspx";
        }
        public override string ControlTemplateName
        {
            get
            {
                return "BasicActivityTemplate.ascx";
            }
        }

        protected override void RenderChildren(System.Web.UI.HtmlTextWriter writer)
        {
            // The as-cast yields null when the template is not a BasicActivityTemplate, and the
            // assignments below would then throw.
            ElriFen.Workflow.ActivityTemplate.BasicActivityTemplate theTemplate = (this.ControlTemplate as ElriFen.Workflow.ActivityTemplate.BasicActivityTemplate);
            
            theTemplate.Title = this.Title;
            theTemplate.RightText = this.RightLabel;
            theTemplate.LeftText = this.LeftLabel;
            theTemplate.BottomText = this.BottomLabel;


            theTemplate.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/Email.png";
            theTemplate.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/EmailWithWarnning.png";
            theTemplate.Valid = this.IsValid;
            this.ControlTemplate.RenderControl(writer);
        }
    }
}
