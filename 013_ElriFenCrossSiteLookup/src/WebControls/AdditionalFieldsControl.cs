/*
 * Renders a table with one row per field, each row holding a checkbox, a position drop-down and a
 * hidden title box. It later reads the posted form to rebuild what the user chose. SetFields
 * builds the rows, SetFieldsAlreadySelected ticks saved fields and moves them to the top, and
 * OnPreRender then sets each drop-down to its row's position. GetAdditionalFields bypasses the
 * child controls, parses Request.Form directly by ID suffix, and returns the ticked fields sorted
 * by SPFieldAdditionalInfoComparer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using ElriFen.CrossSiteLookup.Resource;

namespace ElriFen.CrossSiteLookup.WebControls
{
    public class AdditionalFieldsControl : CompositeControl
    {
        private Table containerTable = new Table();

        public override System.Web.UI.Control NamingContainer
        {
            get
            {
                return null;
            }
        }

        public AdditionalFieldsControl()
            : base()
        {
            this.Controls.Add(this.containerTable);
        }

        /// <summary>
        /// Saved state for this control is discarded on postback. Rows and selections therefore
        /// come only from SetFields and the selection setter on each request.
        /// </summary>
        protected override void LoadViewState(object savedState)
        { }
        protected override void LoadControlState(object savedState)
        { }

        /// <summary>
        /// Gives each row's drop-down its zero-based row index, so the first row shows 1, the
        /// second shows 2, and so on. Because this runs at pre-render, rows moved by
        /// SetFieldsAlreadySelected show their new positions.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            int i = 0;

            foreach (TableRow row in containerTable.Rows)
            {
                // Relies on AddField placing the order drop-down first in the second cell, ahead
                // of the hidden title box.
                DropDownList ddl = row.Cells[1].Controls[0] as DropDownList;
                ddl.SelectedIndex = i;

                i++;
            }
        }

        /// <summary>
        /// Every drop-down gets options from 1 up to the total field count. For example, three
        /// fields give each row options 1 to 3.
        /// </summary>
        public void SetFields(List<SPField> fields)
        {
            this.Style.Add(HtmlTextWriterStyle.Display, "block");
            this.containerTable.Style.Add(HtmlTextWriterStyle.Width, "100%");
            for (int i = 0, j = fields.Count; i < j; i++)
            {
                this.AddField(fields[i], j);
            }
        }

        public List<SPFieldAdditionalInfo> GetAdditionalFields()
        {
            List<SPFieldAdditionalInfo> result = new List<SPFieldAdditionalInfo>();

            NameValueCollection requestForm = HttpContext.Current.Request.Form;
            // Each posted key carries this control's ID and one separator character before the
            // field name. Skipping ID length plus one leaves only the internal name: with ID "af",
            // the key "af$Title_spbFieldCheck" yields "Title".
            int controlIdLengthBegining = this.ID.Length + 1;
            foreach (string key in requestForm.AllKeys)
            {
                // A ticked checkbox posts the value "on" and an unticked one posts nothing, so
                // only ticked fields are picked up.
                if (key.EndsWith("_spbFieldCheck")
                    && requestForm[key] == "on")
                {
                    // 14 is the length of "_spbFieldCheck". Removing it leaves the prefix shared
                    // by the matching order and title keys.
                    string fieldId = key.Substring(0, key.Length - 14);
                    // Convert.ToInt32 returns 0 when the order key is missing and throws when its
                    // text is not numeric.
                    int order = Convert.ToInt32(requestForm[fieldId + "_spbFieldOrder"]);
                    string title = requestForm[fieldId + "_spbFieldTitle"];
                    result.Add(new SPFieldAdditionalInfo(fieldId.Substring(controlIdLengthBegining), title, order));
                }
            }

            result.Sort(new SPFieldAdditionalInfoComparer());
            return result;
        }

        /// <summary>
        /// Walks the saved list from last to first and moves each matched row to the top, so the
        /// saved rows end up first and in saved order. For example, saving [A, B] moves B up first,
        /// then A above it, giving A, B, then the rest. Names with no matching row are ignored.
        /// </summary>
        public void SetFieldsAlreadySelected(List<SPFieldAdditionalInfo> dependentLookupNames)
        {
            if (this.containerTable.Rows.Count > 0
                && dependentLookupNames != null)
            {
                for (int i = dependentLookupNames.Count - 1; i >= 0; i--)
                {
                    string fieldName = dependentLookupNames[i].InternalName;
                    TableRow matchedRow = null;
                    foreach (TableRow row in this.containerTable.Rows)
                    {
                        if (row.Attributes["field"].Equals(fieldName))
                        {
                            matchedRow = row;
                            CheckBox fieldCheckBox = row.Cells[0].Controls[0] as CheckBox;
                            fieldCheckBox.Checked = true;
                            break;
                        }
                    }
                    if (matchedRow != null)
                    {
                        // The row is removed before AddAt so that it does not appear twice in the
                        // table.
                        this.containerTable.Rows.Remove(matchedRow);
                        this.containerTable.Rows.AddAt(0, matchedRow);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the control IDs from the internal name plus fixed suffixes, which
        /// GetAdditionalFields depends on when it parses the form. The hidden box carries the
        /// display title back on postback.
        /// </summary>
        private void AddField(SPField field, int count)
        {
            TableRow fieldRow = new TableRow();
            fieldRow.Attributes.Add("field", field.InternalName);

            TableCell checkCell = new TableCell();
            CheckBox fieldCheckBox = new CheckBox();
            // The label is HTML-encoded here, while the hidden box keeps the raw text because
            // TextBox encodes its own value when rendering.
            fieldCheckBox.Text = HttpUtility.HtmlEncode(field.Title + field.AuthoringInfo);
            fieldCheckBox.ID = field.InternalName + "_spbFieldCheck";
            checkCell.Controls.Add(fieldCheckBox);

            TableCell orderCell = new TableCell();
            DropDownList orderSelect = new DropDownList();
            this.FillDataForOrderSelect(orderSelect, count);
            orderSelect.ToolTip = string.Format(CrossSiteLookupFieldEditorRes.PositionFromLeft, fieldCheckBox.Text);
            orderSelect.ID = field.InternalName + "_spbFieldOrder";
            // Each drop-down starts at the row's index, so the nth field added defaults to
            // position n.
            orderSelect.SelectedIndex = this.containerTable.Rows.Count;
            orderCell.Controls.Add(orderSelect);

            TextBox hiddenTitleText = new TextBox();
            hiddenTitleText.Text = field.Title + field.AuthoringInfo;
            hiddenTitleText.ID = field.InternalName + "_spbFieldTitle";
            hiddenTitleText.Attributes.Add("style", "display:none;");
            orderCell.Controls.Add(hiddenTitleText);

            fieldRow.Cells.Add(checkCell);
            fieldRow.Cells.Add(orderCell);

            this.containerTable.Rows.Add(fieldRow);
        }

        private void FillDataForOrderSelect(DropDownList orderSelect, int count)
        {
            for (int i = 1; i <= count; i++)
            {
                orderSelect.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }
        }
    }
}
