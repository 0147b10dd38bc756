using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.PermissionBoost
{
    public partial class ViewSelectorAddPoint
    {
        /// <summary>
        /// The first toolbar menu button of the type below the control (default (null) when there is none).
        /// </summary>
        private T FindToolBarMenuButton<T>(Control parent) where T : ToolBarMenuButton
        {
            return ControlFinderT<T>.FindChildControl(parent);
        }
    }
}
