/*
 * Fills a loop activity's design container with one child designer just before the base template
 * renders it.
 */
using System;
using System.Collections.Generic;
using ElriFen.Workflow.Designer;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using System.Workflow.ComponentModel.Designer;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.Workflow.ActivityTemplate
{
    public class LoopActivityTemplate : BasicActivityTemplate
    {
        protected GenericContainer ActivityContainer;

        public List<ActivityDesignerBase> SubActivities
        {
            get;
            set;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Only SubActivities[0] is used, and only while the container is empty; in every other
            // case, including an already filled container, a new branch designer with a random
            // GUID as ActivityID is added.
            if (SubActivities != null && SubActivities.Count > 0 && ActivityContainer.Controls.Count == 0)
            {
                ActivityContainer.Controls.Add(SubActivities[0]);
            }
            else
            {
                ActivityContainer.Controls.Add(new BranchActivityDesigner() { ActivityID = Guid.NewGuid().ToString() });
            }
            base.Render(writer);
        }
    }
}
