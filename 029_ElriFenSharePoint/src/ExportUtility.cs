/*
 * Turns a GridView's rows into a static Table, so that buttons, menus and script links are not
 * carried into the output. ExportToTable moves the header row, the data rows and the footer row,
 * in that order, into the table. Each row first passes through PrepareControlForExport, which
 * strips styling, swaps interactive controls for their text and recurses into containers.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.SharePoint
{
    public static class ExportUtility
    {
        public static void ExportToTable(GridView gridView, Table table)
        {
            table.GridLines = gridView.GridLines;
            if (gridView.HeaderRow != null)
            {
                PrepareControlForExport(gridView.HeaderRow);
                // The row object itself is added, not a copy; a missing header or footer is
                // skipped.
                table.Rows.Add(gridView.HeaderRow);
            }

            foreach (GridViewRow row in gridView.Rows)
            {
                PrepareControlForExport(row);
                table.Rows.Add(row);
            }

            if (gridView.FooterRow != null)
            {
                PrepareControlForExport(gridView.FooterRow);
                table.Rows.Add(gridView.FooterRow);
            }
        }

        /// <summary>
        /// Replace any of the contained controls with literals
        /// </summary>
        /// <param name="control"></param>
        private static void PrepareControlForExport(Control control)
        {
            // Inline styles and CSS classes are dropped; this reaches only the control passed in
            // and the containers visited by recursion.
            if (control is WebControl)
            {
                ((WebControl)control).Style.Clear();
                ((WebControl)control).CssClass = string.Empty;
            }

            // Each replacement uses Remove then AddAt at the same index, which keeps the order.
            // ImageButton must be tested before Image, which it derives from, or it would be
            // dropped instead of becoming its alternate text. RadioButton derives from CheckBox,
            // so it also becomes "True" or "False".
            for (int i = 0; i < control.Controls.Count; i++)
            {
                Control current = control.Controls[i];
                if (current is ImageButton)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl(((current as ImageButton).AlternateText)));
                }
                else if (current is LinkButton)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl((current as LinkButton).Text));
                }
                else if (current is HyperLink)
                {
                    HyperLink link = (current as HyperLink);
                    if (link.NavigateUrl.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
                    {
                        // Script links keep their text but lose their target.
                        link.NavigateUrl = string.Empty;
                    }
                }
                else if (current is DropDownList)
                {
                    control.Controls.Remove(current);
                    // SelectedItem is null when the list has no selection, so an empty literal is
                    // used then.
                    ListItem selected = (current as DropDownList).SelectedItem;
                    control.Controls.AddAt(i, new LiteralControl(selected != null ? selected.Text : string.Empty));
                }
                else if (current is CheckBox)
                {
                    control.Controls.Remove(current);
                    control.Controls.AddAt(i, new LiteralControl((current as CheckBox).Checked ? "True" : "False"));
                }
                else if (current is System.Web.UI.WebControls.Image)
                {
                    control.Controls.Remove(current);
                    // Nothing is inserted here, so the index steps back; otherwise the sibling
                    // that moved into slot i would be skipped.
                    i--;
                }
                else if (current is Microsoft.SharePoint.WebControls.Menu)
                {
                    control.Controls.Remove(current);
                    // The removed control is still held in current, so its ID, Text and URL can be
                    // read after removal.
                    Microsoft.SharePoint.WebControls.Menu mnu = (current as Microsoft.SharePoint.WebControls.Menu);
                    HyperLink link = new HyperLink();
                    link.ID = mnu.ID;
                    link.Text = mnu.Text;
                    if (!mnu.NavigateUrl.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
                    {
                        link.NavigateUrl = mnu.NavigateUrl;
                    }
                    else
                    {
                        link.NavigateUrl = string.Empty;
                    }
                    control.Controls.AddAt(i, link);
                }
                else if (current.HasControls())
                {
                    // Only controls with children are descended into; a childless control of any
                    // other type stays as it is, style included.
                    PrepareControlForExport(current);
                }
            }
        }
    }
}
