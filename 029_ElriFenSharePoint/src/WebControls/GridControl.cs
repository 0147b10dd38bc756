using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// Grid contorl.
    /// </summary>
    public enum GridControlUIVersion
    {
        Default,
        V3,
        Office12Desktop
    }

    public enum CellTextAlign
    {
        Left
    }

    public sealed class GridControl : Table
    {
        private bool enableAlternatingStyle = true;

        /// <summary>
        /// The SharePoint interface style the grid is drawn for (a display hint).
        /// </summary>
        public GridControlUIVersion UIVersion { get; set; }

        /// <summary>
        /// Whether even data rows get the shaded style; cells added afterwards follow it.
        /// </summary>
        public bool EnableAlternatingStyle
        {
            get { return enableAlternatingStyle; }
            set { enableAlternatingStyle = value; }
        }

        /// <summary>
        /// Grid control status format
        /// </summary>
        private static readonly string StatusFormat =
@"
                    <div class='ms-vb2 ms-featurestatus' FeatureStatus='{0}'>
				        <span class='ms-featurestatustext'>{1}</span>
			        </div>";

        private int ColumnCount
        {
            get
            {
                // The column count is the number of cells in row 0, the header row; an empty grid
                // has 0 columns.
                if (this.Rows.Count > 0)
                {
                    return this.Rows[0].Cells.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of GridControl class.
        /// </summary>
        public GridControl()
            : base()
        {
            this.CellSpacing = 0;
            this.CellPadding = 0;
        }

        public GridControl(GridControlUIVersion uiVersion)
            : this()
        {
            this.UIVersion = uiVersion;
        }

        /// <summary>
        /// Adds a new text style column.
        /// </summary>
        /// <param name="text">Column's text.</param>
        /// <param name="width">Column's width.</param>
        public void AddTextColumn(string text, string width)
        {
            TableCell cell = AddColumn();
            cell.CssClass = "ms-vh2"; // SharePoint class name.
            cell.Text = text;
            cell.Style[HtmlTextWriterStyle.Width] = width;
        }

        /// <summary>
        /// Adds a new text style column.
        /// </summary>
        /// <param name="text">Column's text.</param>
        /// <param name="width">Column's width</param>
        public void AddTextColumn(string text, Unit width)
        {
            TableCell cell = AddColumn();
            cell.CssClass = "ms-vh2"; // SharePoint class name.
            cell.Text = text;
            cell.Width = width;
        }

        /// <summary>
        /// Adds a new text style column.
        /// </summary>
        /// <param name="text">Column's text.</param>
        public void AddTextColumn(string text)
        {
            TableCell cell = AddColumn();
            cell.CssClass = "ms-vh2"; // SharePoint class name.
            cell.Text = text;
        }

        /// <summary>
        /// Adds a new link style column.
        /// </summary>
        /// <param name="text">Column's text.</param>
        /// <param name="sortByName">Sort by field name.</param>
        /// <param name="width">Column's width.</param>
        public void AddSortLinkColumn(string text, string sortByName, int width)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Add a new text style cell to grid.
        /// </summary>
        /// <param name="rowIndex">cell row index.</param>
        /// <param name="text">cell text.</param>
        public void AddText(int rowIndex, string text)
        {
            TableCell cell = NewCell(rowIndex);
            cell.Text = text;
        }

        public void AddText(int rowIndex, string text, CellTextAlign align)
        {
            TableCell cell = NewCell(rowIndex);
            cell.Text = text;
            cell.HorizontalAlign = ToHorizontalAlign(align);
        }

        public void AddControl(int rowIndex, Control control, CellTextAlign align)
        {
            TableCell cell = NewCell(rowIndex);
            cell.Controls.Add(control);
            cell.HorizontalAlign = ToHorizontalAlign(align);
        }

        private static HorizontalAlign ToHorizontalAlign(CellTextAlign align)
        {
            return align == CellTextAlign.Left ? HorizontalAlign.Left : HorizontalAlign.NotSet;
        }

        /// <summary>
        /// Add a new status style cell to grid.
        /// </summary>
        /// <param name="rowIndex">cell row index.</param>
        /// <param name="text">cell text.</param>
        /// <param name="active">whether the status is active.</param>
        public void AddStatusText(int rowIndex, string text, bool active)
        {
            // The text is put into the HTML unencoded, so callers must pass markup-safe text.
            string html = string.Format(StatusFormat, active ? "Active" : "Inactive", text);
            AddText(rowIndex, html);
        }

        /// <summary>
        /// Add a new control to grid.
        /// </summary>
        /// <param name="rowIndex">cell row index.</param>
        /// <param name="control">cell control.</param>
        public void AddControl(int rowIndex, Control control)
        {
            TableCell cell = NewCell(rowIndex);
            cell.Controls.Add(control);
        }

        /// <summary>
        /// Set text value to table cell.
        /// </summary>
        /// <param name="rowIndex"> row index </param>
        /// <param name="columnIndex"> column index </param>
        /// <param name="text"> cell text </param>
        public void SetText(int rowIndex, int columnIndex, string text)
        {
            TableCell cell = GetCell(rowIndex, columnIndex);
            cell.Text = text;
        }

        /// <summary>
        /// Set control to table cell.
        /// </summary>
        /// <param name="rowIndex"> row index</param>
        /// <param name="columnIndex"> column index</param>
        /// <param name="control"> control </param>
        public void AddControl(int rowIndex, int columnIndex, Control control)
        {
            TableCell cell = GetCell(rowIndex, columnIndex);
            cell.Controls.Add(control);
        }

        /// <summary>
        /// Add Page Footer to Grid Control.
        /// </summary>
        public void AddPageFooter(int totalPage)
        {
            throw new NotSupportedException();
        }

        private TableCell AddColumn()
        {
            TableRow row = null;

            // Row 0 is always the header. The first column added creates it as a thead row of
            // header cells.
            if (this.Rows.Count == 0)
            {
                row = new TableRow();
                row.TableSection = TableRowSection.TableHeader;
                this.Rows.Add(row);
            }
            else
            {
                row = this.Rows[0];
            }

            TableCell columnCell = new TableHeaderCell();
            row.Cells.Add(columnCell);

            return columnCell;
        }

        /// <summary>
        /// Get instance of tabel row with specify index. 
        /// If rows's count is less than index, popup new row and return.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public TableRow GetRow(int rowIndex)
        {
            // Missing rows up to rowIndex are created. When no column was added first, row 0
            // becomes an ordinary data row.
            for (int i = this.Rows.Count; i <= rowIndex; i++)
            {
                this.Rows.Add(new TableRow());
            }

            return this.Rows[rowIndex];
        }

        /// <summary>
        /// Get instance of table cell with specify index. 
        /// If cell's count is less than index, popup new cell and return.
        /// </summary>
        /// <param name="rowIndex"> row index </param>
        /// <param name="columnIndex"> column index </param>
        public TableCell GetCell(int rowIndex, int columnIndex)
        {
            TableRow row = GetRow(rowIndex);
            // Missing cells up to columnIndex are appended, each with the row's alternating style.
            for (int i = row.Cells.Count; i <= columnIndex; i++)
            {
                NewCell(rowIndex);
            }

            return row.Cells[columnIndex];
        }

        private TableCell NewCell(int rowIndex)
        {
            TableRow row = GetRow(rowIndex);

            TableCell cell = new TableCell();
            // Row 0 is the header, so even rows get the alternating style. The first data row, row
            // 1, is plain and row 2 is shaded.
            if (enableAlternatingStyle && rowIndex % 2 == 0)
            {
                cell.CssClass = "ms-vb2 ms-alternating"; // SharePoint class names.
            }
            else
            {
                cell.CssClass = "ms-vb2"; // SharePoint class name.
            }

            // The cell is always appended at the end of the row; cells are never inserted at a
            // position.
            row.Cells.Add(cell);

            return cell;
        }
    }
}
