/*
 * Master page whose code-behind does no work of its own on load.
 */
using System;
using System.Web.UI;

namespace ElriFen.EnterpriseSolution.CVP.Masters
{
    public partial class DojoDialog : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
