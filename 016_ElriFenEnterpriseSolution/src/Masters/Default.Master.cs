/*
 * Code-behind for the Default master page; its load handler does nothing.
 */
using System;

namespace ElriFen.EnterpriseSolution.Masters
{
    public partial class Default : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
