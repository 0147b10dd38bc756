/*
 * Designer for a query-data step in the flow chart: it points configuration at its own page and
 * draws itself through the shared basic template. RenderChildren copies the title, the three
 * labels and the validity flag onto the template, adds this activity's two icon URLs, then renders
 * only that template.
 */
using System.Web.UI;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Designer
{
    /// <summary>
    /// 代表流程图中的一个查询数据活动
    /// </summary>
    public class QueryDataActivityDesigner : ActivityDesignerBase
    {
        public QueryDataActivityDesigner()
        {
            ConfigurationUrl = "QueryDataActivity.aspx";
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
            // The cast uses as, so the template must be a BasicActivityTemplate: any other type
            // yields null, and the property assignments that follow would fail.
            ElriFen.Workflow.ActivityTemplate.BasicActivityTemplate basicActivityTemplate = this.ControlTemplate as ElriFen.Workflow.ActivityTemplate.BasicActivityTemplate;
            basicActivityTemplate.Title = this.Title;
            basicActivityTemplate.RightText = this.RightLabel;
            basicActivityTemplate.LeftText = this.LeftLabel;
            basicActivityTemplate.BottomText = this.BottomLabel;
            basicActivityTemplate.ActivityIconUrlNoWarning = "/_layouts/ElriFen.Workflow/Images/Activities/QueryData.png";
            basicActivityTemplate.ActivityIconUrlWithWarning = "/_layouts/ElriFen.Workflow/Images/Activities/QueryDataWithWarnning.png";            
            // Valid decides, at render time, which of the two URLs above the template's
            // ActivityIconUrl returns.
            basicActivityTemplate.Valid = IsValid;
            this.ControlTemplate.RenderControl(writer);
        }
    }
}
