/*
 * Base type for toolbar children, adding only an ImageUrl that the button and split-line controls
 * render as an img src.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace ElriFen.EnterpriseSolution.Controls
{
    [Designer(typeof(ContainerControlDesigner)), ParseChildren(false)]
    public abstract class ToolbarChildControl : WebControl
    {
        public string ImageUrl
        {
            get;
            set;
        }

    }
}
