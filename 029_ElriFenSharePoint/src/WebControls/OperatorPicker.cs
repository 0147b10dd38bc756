/*
 * Fills a drop-down list with a leading placeholder entry whose value is empty, followed by one
 * entry per operator from OperatorHandler.GetOperators.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace ElriFen.SharePoint.WebControls
{
    class OperatorPicker : DropDownList
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.InternalCreateChildControls();
        }

        void InternalCreateChildControls()
        {
            // Clearing first keeps the entries from doubling if child controls are created again.
            this.Items.Clear();

            ListItem iItem = new ListItem();
            iItem.Text = OperatorPickerRes.InsertOperator;
            iItem.Value = string.Empty;
            this.Items.Add(iItem);

            List<PickerItem> pItems = OperatorHandler.GetOperators();
            // A null operator list leaves only the placeholder.
            if (pItems != null)
            {
                foreach (PickerItem piItem in pItems)
                {
                    iItem = new ListItem();
                    iItem.Text = piItem.Text;
                    // The title attribute repeats the display text of each entry.
                    iItem.Attributes["title"] = piItem.Text;
                    iItem.Value = piItem.Value;
                    this.Items.Add(iItem);
                }
            }
        }
    }
}
