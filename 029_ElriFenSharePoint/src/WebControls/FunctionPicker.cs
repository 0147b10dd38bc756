/*
 * A drop-down list offering a prompt entry followed by one entry per function returned by
 * FunctionHandler.GetFunctions. Its items are rebuilt whenever child controls are created.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using SharePoint = Microsoft.SharePoint;

namespace ElriFen.SharePoint.WebControls
{
    internal class FunctionPicker : DropDownList
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            InternalCreateChildControls();
        }

        private void InternalCreateChildControls()
        {
            // Clearing first keeps a repeated CreateChildControls from duplicating entries.
            this.Items.Clear();

            ListItem item = new ListItem();
            item.Text = FunctionPickerRes.InsertFunction;
            // The empty value marks the prompt, so a selection with an empty value means no
            // function was picked. A null function list leaves only this entry.
            item.Value = string.Empty;
            this.Items.Add(item);

            List<PickerItem> funcs = FunctionHandler.GetFunctions();
            if (funcs != null)
            {
                foreach (PickerItem funcItem in funcs)
                {
                    item = new ListItem();
                    item.Text = funcItem.Text;
                    item.Attributes["title"] = funcItem.Text;
                    item.Value = funcItem.Value;
                    this.Items.Add(item);
                }
            }
        }
    }
}
