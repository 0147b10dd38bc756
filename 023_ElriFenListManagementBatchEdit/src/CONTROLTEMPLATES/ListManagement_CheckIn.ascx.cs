/*
 * Code-behind for a web user control. Its Page_Load handler is empty, so loading the control runs
 * no code from this class.
 */
namespace ElriFen.ListManagement.BatchEdit.CONTROLTEMPLATES
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public partial class ListManagement_CheckIn : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
