/*
 * Code-behind for the Filter user control; its Page_Load performs no work.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.ListManagement.CONTROLTEMPLATES
{
    public class Filter : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
