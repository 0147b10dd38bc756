/*
 * Builds a grid with a header row and zebra-striped data cells. The first AddTextColumn call
 * creates row 0 as a table-header section, and every call appends one header cell to it. Data
 * methods take a row index that counts that header row as 0. GetRow and GetCell grow the table on
 * demand, adding empty rows and cells until the requested position exists, and cells in even rows
 * get the alternating style.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Common.UI
{
    public sealed class GridControl : Table
    {
        /// <summary>
        /// The first placeholder becomes the FeatureStatus attribute, Active or Inactive, and the
        /// second becomes the status text.
        /// </summary>
        private static readonly string StatusFormat = "\r\n                    <div class='ms-vb2 ms-featurestatus' FeatureStatus='{0}'>\r\n\t\t\t\t        <span class='ms-featurestatustext'>{1}</span>\r\n\t\t\t        </div>";

        public GridControl()
        {
            this.CellSpacing = 0;
            this.CellPadding = 0;
        }

        public void AddTextColumn(string text, string width)
        {
            TableCell headerCell = AddColumn();
            headerCell.CssClass = "ms-vh2";
            headerCell.Text = text;
            headerCell.Style[HtmlTextWriterStyle.Width] = width;
        }

        public void AddTextColumn(string text, Unit width)
        {
            TableCell headerCell = AddColumn();
            headerCell.CssClass = "ms-vh2";
            headerCell.Text = text;
            headerCell.Width = width;
        }

        public void AddTextColumn(string text)
        {
            TableCell headerCell = AddColumn();
            headerCell.CssClass = "ms-vh2";
            headerCell.Text = text;
        }

        public void AddText(int rowIndex, string text)
        {
            // Appends a new cell at the end of the row, so repeated calls for the same row fill
            // its columns left to right.
            TableCell cell = NewCell(rowIndex);
            cell.Text = text;
        }

        public void AddStatusText(int rowIndex, string text, bool active)
        {
            string statusHtml = string.Format(StatusFormat, active ? "Active" : "Inactive", text);
            AddText(rowIndex, statusHtml);
        }

        public void AddControl(int rowIndex, Control control)
        {
            TableCell cell = NewCell(rowIndex);
            cell.Controls.Add(control);
        }

        /// <summary>
        /// Unlike AddText, writes into a fixed column and creates any missing cells before it.
        /// </summary>
        public void SetText(int rowIndex, int columnIndex, string text)
        {
            TableCell cell = GetCell(rowIndex, columnIndex);
            cell.Text = text;
        }

        public void AddControl(int rowIndex, int columnIndex, Control control)
        {
            TableCell cell = GetCell(rowIndex, columnIndex);
            cell.Controls.Add(control);
        }

        private int ColumnCount
        {
            get
            {
                if (this.Rows.Count > 0)
                {
                    return this.Rows[0].Cells.Count;
                }
                return 0;
            }
        }

        private TableCell AddColumn()
        {
            TableRow headerRow = null;
            // The header row is created only when the table is empty; later calls reuse row 0,
            // whatever it holds.
            if (this.Rows.Count == 0)
            {
                headerRow = new TableRow();
                headerRow.TableSection = TableRowSection.TableHeader;
                this.Rows.Add(headerRow);
            }
            else
            {
                headerRow = this.Rows[0];
            }
            TableCell headerCell = new TableHeaderCell();
            headerRow.Cells.Add(headerCell);
            return headerCell;
        }

        public TableRow GetRow(int rowIndex)
        {
            // Adds empty rows until the index exists; with 1 row and rowIndex 3, three rows are
            // added, giving indexes 0 to 3.
            for (int count = this.Rows.Count; rowIndex >= count; count++)
            {
                this.Rows.Add(new TableRow());
            }
            return this.Rows[rowIndex];
        }

        public TableCell GetCell(int rowIndex, int columnIndex)
        {
            TableRow row = GetRow(rowIndex);
            // NewCell appends to this same row; with 2 cells and columnIndex 4, three cells are
            // added.
            for (int count = row.Cells.Count; columnIndex >= count; count++)
            {
                NewCell(rowIndex);
            }
            return row.Cells[columnIndex];
        }

        private TableCell NewCell(int rowIndex)
        {
            TableRow row = GetRow(rowIndex);
            TableCell cell = new TableCell();
            // Even indexes, including 0, get the alternating style; row 1 gets plain ms-vb2.
            if (rowIndex % 2 == 0)
            {
                cell.CssClass = "ms-vb2 ms-alternating";
            }
            else
            {
                cell.CssClass = "ms-vb2";
            }
            row.Cells.Add(cell);
            return cell;
        }
    }
}
