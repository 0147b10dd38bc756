/*
 * An ASP.NET composite control that edits a condition as table rows: a column drop-down, an
 * operator drop-down and a value box. The rows live as text in ViewState["Rows"], one
 * "column|operator|value" per line. CreateChildControls builds the controls from that text plus
 * one blank row, and CAMLValue reads the current selections back into the same format.
 * AdvancedValue and Validate are both derived from CAMLValue. Setting CAMLValue or data binding
 * rebuilds the children, and the columns offered are the ones in DataSource at that moment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The basic condition editor: rows of "column, comparison, value", all of which must hold. Its
    /// CAMLValue is the rows as stored text (one "column|operator|value" per line; it is set back to
    /// edit them again), AdvancedValue the same condition as an expression ("[Amount] &gt; 5 &amp;&amp; ...").
    /// </summary>
    public class BasicConditionEditor : CompositeControl
    {
        /// <summary>
        /// Parallel to ExpressionOperators: index i of one maps to index i of the other. For
        /// example, "Geq" at index 3 becomes "&gt;=". Both arrays must keep the same order.
        /// </summary>
        private static readonly string[] Operators = { "Eq", "Neq", "Gt", "Geq", "Lt", "Leq" };
        private static readonly string[] ExpressionOperators = { "==", "!=", ">", ">=", "<", "<=" };

        private readonly PickerItemGroupCollection dataSource = new PickerItemGroupCollection();
        /// <summary>
        /// These three lists hold one control per displayed row, at the same index, and are cleared
        /// and refilled together.
        /// </summary>
        private readonly List<DropDownList> columnLists = new List<DropDownList>();
        private readonly List<DropDownList> operatorLists = new List<DropDownList>();
        private readonly List<TextBox> valueBoxes = new List<TextBox>();
        private Label messageLabel;

        /// <summary>The columns (and variables) the rows can compare, in groups.</summary>
        public PickerItemGroupCollection DataSource
        {
            get { return dataSource; }
        }

        /// <summary>The parsers that Validate checks the condition with.</summary>
        public NodeParserCollection NodeParsers { get; set; }

        /// <summary>The rows as stored text; setting it shows those rows (and one empty row to add another).</summary>
        public string CAMLValue
        {
            get
            {
                // EnsureChildControls builds the rows from ViewState first, so a read before
                // rendering still returns the stored rows.
                EnsureChildControls();
                StringBuilder rows = new StringBuilder();
                for (int i = 0; i < columnLists.Count; i++)
                {
                    // Rows with the empty "none" column are left out, including the trailing blank
                    // row. A value containing '|' survives, because Rows later splits into at most
                    // three parts.
                    if (!string.IsNullOrEmpty(columnLists[i].SelectedValue))
                    {
                        rows.Append(columnLists[i].SelectedValue).Append('|').Append(operatorLists[i].SelectedValue).Append('|').Append(valueBoxes[i].Text).Append('\n');
                    }
                }
                return rows.ToString();
            }
            set
            {
                // Null is stored as empty text. Resetting ChildControlsCreated makes
                // EnsureChildControls rebuild the rows from the new text at once.
                ViewState["Rows"] = value ?? string.Empty;
                ChildControlsCreated = false;
                EnsureChildControls();
            }
        }

        /// <summary>The rows as one expression, joined with "&amp;&amp;"; a value that is no number is quoted.</summary>
        public string AdvancedValue
        {
            get
            {
                List<string> parts = new List<string>();
                foreach (string[] row in Rows(CAMLValue))
                {
                    // An operator not in Operators gives IndexOf -1, which Math.Max raises to 0,
                    // so it becomes "==".
                    string op = ExpressionOperators[Math.Max(0, Array.IndexOf(Operators, row[1]))];
                    double number;
                    // For example, row "[Amount]|Gt|5" becomes "[Amount] > 5", and value ab"c
                    // becomes "ab\"c". Invariant Float parsing accepts "1e3" but not "1,5", which
                    // is quoted. The column text goes in unchanged.
                    string value = double.TryParse(row[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)
                        ? row[2]
                        : "\"" + row[2].Replace("\"", "\\\"") + "\"";
                    parts.Add(string.Format("{0} {1} {2}", row[0], op, value));
                }
                // With no rows this is an empty string.
                return string.Join(" && ", parts.ToArray());
            }
        }

        /// <summary>True when there is a row and the condition is a yes/no expression of the parsers' values.</summary>
        public bool Validate()
        {
            EnsureChildControls();
            // The resource message is kept only when there are no rows. Otherwise Test overwrites
            // it through its out parameter. With NodeParsers null, having at least one row is
            // enough to be valid.
            string message = BasicConditionEditorRes.InvalidateMsg;
            bool valid = Rows(CAMLValue).Count > 0
                && (NodeParsers == null || new ConditionHandler().Test(AdvancedValue, out message, NodeParsers));
            messageLabel.Text = valid ? string.Empty : message;
            return valid;
        }

        protected override void CreateChildControls()
        {
            // Everything is cleared first because this runs again each time the rows are rebuilt.
            Controls.Clear();
            columnLists.Clear();
            operatorLists.Clear();
            valueBoxes.Clear();
            Table table = new Table();
            List<string[]> rows = Rows((string)ViewState["Rows"]);
            // One blank row with the first operator is always appended so the user can add another
            // condition.
            rows.Add(new[] { string.Empty, Operators[0], string.Empty });
            for (int i = 0; i < rows.Count; i++)
            {
                DropDownList column = new DropDownList { ID = "Column" + i };
                column.Items.Add(new ListItem(BasicConditionEditorRes.NoneText, string.Empty));
                foreach (PickerItemGroup group in dataSource)
                {
                    foreach (PickerItem item in group)
                    {
                        column.Items.Add(new ListItem(item.Text, item.Value));
                    }
                }
                // A stored column missing from DataSource is added as its own item, so it stays
                // selected. Setting SelectedValue to a value not in the list would throw. An empty
                // row matches the "none" item.
                if (column.Items.FindByValue(rows[i][0]) == null && rows[i][0].Length > 0)
                {
                    column.Items.Add(new ListItem(rows[i][0], rows[i][0]));
                }
                // On a post the rows are made before the page fills DataSource: the column posted stays choosable.
                string posted = Page == null ? null : Page.Request.Form[UniqueID + IdSeparator + column.ID];
                if (!string.IsNullOrEmpty(posted) && column.Items.FindByValue(posted) == null)
                {
                    column.Items.Add(new ListItem(posted, posted));
                }
                // Selects the stored column. On a post the control's own post-data loading applies
                // the posted choice afterwards, which needs that item to exist.
                column.SelectedValue = rows[i][0];

                DropDownList op = new DropDownList { ID = "Operator" + i };
                op.Items.Add(new ListItem(BasicConditionEditorRes.Eq, "Eq"));
                op.Items.Add(new ListItem(BasicConditionEditorRes.Neq, "Neq"));
                op.Items.Add(new ListItem(BasicConditionEditorRes.Gt, "Gt"));
                op.Items.Add(new ListItem(BasicConditionEditorRes.Geq, "Geq"));
                op.Items.Add(new ListItem(BasicConditionEditorRes.Lt, "Lt"));
                op.Items.Add(new ListItem(BasicConditionEditorRes.Leq, "Leq"));
                // An unknown stored operator falls back to "Eq".
                op.SelectedValue = Array.IndexOf(Operators, rows[i][1]) >= 0 ? rows[i][1] : Operators[0];

                TextBox value = new TextBox { ID = "Value" + i, Text = rows[i][2] };

                TableRow row = new TableRow();
                foreach (Control control in new Control[] { column, op, value })
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(control);
                    row.Cells.Add(cell);
                }
                table.Rows.Add(row);
                columnLists.Add(column);
                operatorLists.Add(op);
                valueBoxes.Add(value);
            }
            Controls.Add(table);
            messageLabel = new Label { ID = "Message", CssClass = "ms-error" };
            Controls.Add(messageLabel);
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            // Saves the current selections before rebuilding, so choices survive while newly bound
            // DataSource columns appear in the lists.
            ViewState["Rows"] = CAMLValue;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        /// <summary>
        /// For example, "Amount|Gt|5\n|Eq|\nbad" keeps only the first row. Lines with an empty
        /// column or fewer than three parts are dropped.
        /// </summary>
        private static List<string[]> Rows(string text)
        {
            List<string[]> rows = new List<string[]>();
            foreach (string line in (text ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(new[] { '|' }, 3);
                if (parts.Length == 3 && parts[0].Length > 0)
                {
                    rows.Add(parts);
                }
            }
            return rows;
        }
    }
}
