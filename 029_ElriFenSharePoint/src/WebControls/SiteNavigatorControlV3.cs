/*
 * Replaces the navigator's separator with a label styled s4-bcsep, showing a space and a
 * greater-than sign.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.SharePoint.WebControls
{
    public class SiteNavigatorControlV3 : SiteNavigatorControl
    {
        protected override Label CreateArrow()
        {
            return new Label()
            {
                CssClass = "s4-bcsep",
                Text = " >"
            };
        }

    }
}
