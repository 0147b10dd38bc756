// Stand-in for Microsoft.SharePoint.WebControls.SPBoundField (Calendar Rollup's part): as in SharePoint, a data
// cell shows its value in a Label, the cell's first control (Calendar Rollup's settings page reads it back).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPBoundField
    {
        protected override void InitializeDataCell(DataControlFieldCell cell, DataControlRowState rowState)
        {
            cell.Controls.Add(new Label());
        }

        // ASP.NET binds the data cell here (sender: the cell); its own binding would write the value over the Label.
        protected override void OnDataBindField(object sender, EventArgs e)
        {
            var cell = (Control)sender;
            ((Label)cell.Controls[0]).Text = FormatDataValue(GetValue(cell.NamingContainer), HtmlEncode);
        }
    }
}
