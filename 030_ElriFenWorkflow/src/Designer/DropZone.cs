/*
 * Renders a fixed placeholder: a div with class DropZone holding the drop-here image, with no
 * child controls or state.
 */
using Microsoft.SharePoint;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace ElriFen.Workflow.Designer
{
    public class DropZone : Control
    {
        private static readonly string imageUrl = "/_layouts/ElriFen.Workflow/Images/drop_act_here_def.png";


        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(string.Format("<div class='DropZone'><img src='{0}' /></div>",imageUrl));
        }
    }
}
