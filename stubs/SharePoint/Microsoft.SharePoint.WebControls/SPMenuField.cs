// Stand-in for Microsoft.SharePoint.WebControls.SPMenuField, which no registry serves:
// a grid column whose cell is a Menu with the row's text, showing the items of the page's MenuTemplate;
// %Name% in the items' actions is replaced by the row's values (TokenNameAndValueFields "Name=DataField,...").
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPMenuField : DataControlField
    {
        public string TextFields { get; set; }
        public string ToolTipFields { get; set; }
        public string MenuTemplateId { get; set; }
        public string TokenNameAndValueFields { get; set; }

        protected override DataControlField CreateField()
        {
            return new SPMenuField();
        }

        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            if (cellType != DataControlCellType.DataCell)
                return;
            Menu menu = new Menu();
            menu.MenuTemplateId = MenuTemplateId;
            cell.Controls.Add(menu);
            cell.DataBinding += OnCellDataBinding;
        }

        private void OnCellDataBinding(object sender, EventArgs e)
        {
            DataControlFieldCell cell = (DataControlFieldCell)sender;
            Menu menu = (Menu)cell.Controls[0];
            object row = DataBinder.GetDataItem(cell.NamingContainer);
            menu.Text = Join(row, TextFields);
            string toolTip = Join(row, ToolTipFields);
            if (!string.IsNullOrEmpty(TokenNameAndValueFields))
            {
                foreach (string pair in TokenNameAndValueFields.Split(','))
                {
                    string[] parts = pair.Split('=');
                    if (parts.Length == 2)
                        menu.Tokens[parts[0].Trim()] = Convert.ToString(DataBinder.Eval(row, parts[1].Trim()));
                }
            }
            if (!string.IsNullOrEmpty(toolTip))
                cell.ToolTip = toolTip;
        }

        private static string Join(object row, string fields)
        {
            if (string.IsNullOrEmpty(fields))
                return null;
            string[] names = fields.Split(',');
            string[] values = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
                values[i] = Convert.ToString(DataBinder.Eval(row, names[i].Trim()));
            return string.Join(" ", values);
        }
    }
}
