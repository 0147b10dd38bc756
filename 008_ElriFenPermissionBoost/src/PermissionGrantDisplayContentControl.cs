/*
 * Shows a permission grant setting as server-side tables. Only the item-permission type is
 * handled: SetData hides the column and view tables and fills the item table with one row per
 * grant unit. Any other setting type leaves all three tables as they are.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.PermissionBoost
{
    public class PermissionGrantDisplayContentControl : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Table ItemPermissionTable;
        protected System.Web.UI.WebControls.Table ColumnPermissionTable;
        protected System.Web.UI.WebControls.Table ViewPermissionTable;

        /// <summary>
        /// A null setting or a null unit list throws for the item-permission type.
        /// </summary>
        public void SetData(PermissionSettingType settingType, PermissionGrantSetting permissionGrantSetting)
        {
            if (settingType == PermissionSettingType.ItemPermission)
            {
                ColumnPermissionTable.Visible = false;
                ViewPermissionTable.Visible = false;

                CreateItemPermissionTable(permissionGrantSetting.PermissionGrantUnits);
            }
        }

        private void CreateItemPermissionTable(List<PermissionGrantUnit> permissionGrantUnits)
        {
            // Each unit adds one row with two cells: the condition text, then its role names.
            foreach (PermissionGrantUnit permissionGrantUnit in permissionGrantUnits)
            {
                TableRow row = new TableRow();
                ItemPermissionTable.Rows.Add(row);

                TableCell cell = new TableCell();
                row.Cells.Add(cell);
                cell.Text = permissionGrantUnit.Condition;

                cell = new TableCell();
                row.Cells.Add(cell);
                // Role names are joined with "; ", so the names A and B show as "A; B" and an
                // empty list gives an empty cell.
                cell.Text = string.Join("; ", permissionGrantUnit.ItemPermissionRoleNames.ToArray());
            }
        }
    }
}
