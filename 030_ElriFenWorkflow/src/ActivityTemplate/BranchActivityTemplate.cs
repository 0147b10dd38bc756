using System.Collections.Generic;
using System.Web.UI;
using ElriFen.Workflow.Designer;

namespace ElriFen.Workflow.ActivityTemplate
{
    /// <summary>
    /// Designer template for a step with two branches (a condition): the first sub-activity goes
    /// in the left container, the second in the right one.
    /// </summary>
    public class BranchActivityTemplate : BasicActivityTemplate
    {
        protected GenericContainer LeftContainer;

        protected GenericContainer RightContainer;

        public List<ActivityDesignerBase> SubActivities
        {
            get;
            set;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (SubActivities != null)
            {
                if (SubActivities.Count > 0 && LeftContainer != null && LeftContainer.Controls.Count == 0)
                {
                    LeftContainer.Controls.Add(SubActivities[0]);
                }
                if (SubActivities.Count > 1 && RightContainer != null && RightContainer.Controls.Count == 0)
                {
                    RightContainer.Controls.Add(SubActivities[1]);
                }
            }
            base.Render(writer);
        }
    }
}
