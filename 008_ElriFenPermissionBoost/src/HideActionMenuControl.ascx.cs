/*
 * Builds a settings panel in which a user picks which action-menu entries to hide for a SharePoint
 * list, and carries that choice through a hidden input field. InitializeControl must run before
 * OnLoad and OnPreRender, because it fills the type list, creates the hidden status rows and
 * stores the ActionMenuControl that both later steps read. SetData writes the hidden set into
 * ValueField as "&"-joined enum integers; browser script wired up here edits that text, and
 * CollectData parses it back into a HideActionSetting on postback.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Reflection;
using System.Text;
using System.Linq;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    public partial class HideActionMenuControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Serves both as the client-script include key and as the file name given to UrlUtility,
        /// so a second instance on the page finds the include already registered.
        /// </summary>
        internal static readonly string HideActionMenuJS = "HideActionMenu.js";
        internal static readonly string ControlName = "HideActionMenuControl.ascx";

        /// <summary>
        /// Serialized by JsonConverter into the Show call in OnLoad; only the public ValueFieldID
        /// property is written, giving {'ValueFieldID':'...'}, because the backing field is
        /// private.
        /// </summary>
        [Serializable]
        public class ContextMenuData
        {
            public string ValueFieldID { get { return valueFieldID; } set { valueFieldID = value; } }
            private string valueFieldID = string.Empty;

            public ContextMenuData(string valueFieldID)
            {
                this.valueFieldID = valueFieldID;
            }
        }

        [Serializable]
        public class MenuItemData
        {
            public string ItemElementID { get { return itemElementID; } set { itemElementID = value; } }
            public string CheckBoxElementID { get { return checkBoxElementID; } set { checkBoxElementID = value; } }
            public string FunctionName { get { return functionName; } set { functionName = value; } }

            private string itemElementID = string.Empty;
            private string checkBoxElementID = string.Empty;
            private string functionName = string.Empty;

            public MenuItemData()
            {
            }

            public MenuItemData(string itemElementID, string checkBoxElementID, string functionName)
            {
                this.itemElementID = itemElementID;
                this.checkBoxElementID = checkBoxElementID;
                this.functionName = functionName;
            }
        }

        private List<ActionMenuItemType> actionMenuItemsTypeList = new List<ActionMenuItemType>();
        private ActionMenuControl contextMenu;
        
        public void InitializeControl(SPList list, ActionMenuControl contextMenu)
        {
            // Fills actionMenuItemsTypeList, which the row loop below iterates; the list is not
            // cleared first, so a second call adds each type and its row again.
            InitializeActionMenuItemsTypeList(list);
            
            // The all-visible row is added before the per-type rows, so it sits at the top of
            // DisplayStateTable, and its cell is kept in AllVisibleCell for the DisplayMenuState
            // call.
            this.AllVisibleCell = InsertAllVisibleRow();

            foreach (ActionMenuItemType menuItemType in actionMenuItemsTypeList)
            {
                AddActionMenuStateRow(menuItemType);
            }

            // OnLoad reads this menu's ClientID and MenuItemDic, so it has to be set before the
            // control loads.
            this.contextMenu = contextMenu;
        }

        public void SetData(HideActionSetting hideActionSetting)
        {
            int count = 0;

            // When the whole action menu is hidden, the field holds only the token 0 and no
            // per-item states are written.
            if (hideActionSetting.IsHiddenMenuItemByType(ActionMenuItemType.ActionMenu))
            {
                ValueField.Value = System.Convert.ToString((int)0);
                return;
            }

            StringBuilder sb = new StringBuilder();
            // Only types displayable for this list are checked; e.g. hidden types with values 2
            // and 5 give "2&5", with "&" only between tokens, and no hidden type leaves the field
            // empty.
            foreach (ActionMenuItemType value in actionMenuItemsTypeList)
            {
                if (hideActionSetting.IsHiddenMenuItemByType(value))
                {
                    if (count == 0)
                    {
                        sb.Append((int)value);
                    }
                    else
                    {
                        sb.AppendFormat("&{0}", (int)value);
                    }

                    count++;
                }
            }

            ValueField.Value = sb.ToString();
        }

        internal void CollectData(HideActionSetting hideActionSetting)
        {
            // Everything is reset to visible first, so any type missing from the field ends up
            // visible, and an empty field means nothing is hidden.
            hideActionSetting.MakeAllMenuItemVisible();

            if (!string.IsNullOrEmpty(ValueField.Value))
            {
                // Same format that SetData writes: "2&5" splits into "2" and "5", each applied in
                // turn.
                string[] jsonHideMenus = ValueField.Value.Split('&');
                for (int i = 0; i < jsonHideMenus.Length; i++)
                {
                    // A token that Convert.ToInt32 rejects keeps int.MaxValue, and that value is
                    // still cast to the enum and passed to SetMenuItemStateByType.
                    int convValue = int.MaxValue;
                    try
                    {
                        convValue = Convert.ToInt32(jsonHideMenus[i]);
                    }
                    catch
                    {
                    }

                    ActionMenuItemType menuItemType = (ActionMenuItemType)convValue;
                    hideActionSetting.SetMenuItemStateByType(menuItemType);
                }
            }
        }

        /// <summary>
        /// Returns the resource label for a type, or an empty string for any type without a case
        /// below.
        /// </summary>
        public static string GetHideMenuText(ActionMenuItemType menuItemType)
        {
            string result = string.Empty;
            switch (menuItemType)
            {
                case ActionMenuItemType.ActionMenu:
                    result = HideActionMenuControlRes.HideActionMenu;
                    break;
                case ActionMenuItemType.EditInDataSheetMenuItem:
                    result = HideActionMenuControlRes.HideEditInDataSheetMenuItem;
                    break;
                case ActionMenuItemType.OpenWithAccessMenuItem:
                    result = HideActionMenuControlRes.HideOpenWithAccessMenuItem;
                    break;
                case ActionMenuItemType.OpenWithExplorerMenuItem:
                    result = HideActionMenuControlRes.HideOpenWithExplorerMenuItem;
                    break;
                case ActionMenuItemType.ExportToSpreadsheet:
                    result = HideActionMenuControlRes.ExportToSpreadsheetMenuItem;
                    break;
                case ActionMenuItemType.ViewRssFeedMenuItem:
                    result = HideActionMenuControlRes.HideViewRssFeedMenuItem;
                    break;
                case ActionMenuItemType.AlertMeMenuItem:
                    result = HideActionMenuControlRes.HideAlertMeMenuItem;
                    break;
            }

            return result;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ContextMenuData contextMenuData = new ContextMenuData(ValueField.ClientID);             
            // One Show call carries the table and menu client IDs, the ValueField ID wrapped as a
            // JSON object, the item array from GetMenuItemsContext, and the init and clear calls
            // as quoted strings; the trailing return false cancels the browser's default handling
            // of the event.
            string script = string.Format("ElriFen_PG_ContextMenu.Show(event, '{0}', '{1}', {2}, {3}, '{4}', '{5}'); return false;",
                this.HideMenuTable.ClientID, 
                this.contextMenu.ClientID,
                JsonConverter.ToJSON(contextMenuData),
                GetMenuItemsContext(),
                "ElriFen_PG_InitializeContextMenu()",
                "ElriFen_PG_ClearContextMenu()");

            // Right-click and left-click on HideMenuTable both run the same Show call.
            this.HideMenuTable.Attributes["oncontextmenu"] = script;
            this.HideMenuTable.Attributes["onclick"] = script;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RegisterJavascript();
        }

        private void RegisterJavascript()
        {
            Type myType = this.GetType();

            string key = HideActionMenuJS;
            // The include is registered once per control type and key, so several instances share
            // one script tag.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(myType, key))
            {
                string jsUrl = UrlUtility.MakeSuffixedJavascriptUrl(HideActionMenuJS, Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(myType, key, jsUrl);
            }

            // The startup script is keyed by its own text, which holds this instance's client IDs,
            // so each instance registers its own call while an identical repeat is skipped; the
            // hover script below is registered the same way.
            string script = GetDisplayMenuStateJavascript();
            if (!this.Page.ClientScript.IsStartupScriptRegistered(myType, script))
            {
                this.Page.ClientScript.RegisterStartupScript(myType, script, script, true);
            }

            // The same call text is also rendered as the hidden field's refresh attribute.
            this.ValueField.Attributes["refresh"] = script;

            script = GetAppendMouseOutMouseOverScript();
            if (!this.Page.ClientScript.IsStartupScriptRegistered(myType, script))
            {
                this.Page.ClientScript.RegisterStartupScript(myType, script, script, true);
            }
        }

        private TableCell InsertAllVisibleRow()
        {
            // Add AllVisibleRow
            TableRow row = new TableRow();
            this.DisplayStateTable.Rows.Add(row);

            TableCell cell = new TableCell();
            cell.ID = "allvisible";
            row.Cells.Add(cell);
            cell.Style[HtmlTextWriterStyle.PaddingTop] = "4px";
            cell.Text = HideActionMenuControlRes.AllVisibleState;
            cell.Style[HtmlTextWriterStyle.Display] = "none";

            return cell;
        }

        private void AddActionMenuStateRow(ActionMenuItemType menuItemType)
        {
            // Add ActionMenuState
            TableRow row = new TableRow();
            this.DisplayStateTable.Rows.Add(row);

            TableCell cell = new TableCell();
            // The cell ID is the enum integer as text, the same token SetData writes; e.g. a type
            // with value 3 gets ID "3", rendered inside the control's naming container.
            cell.ID = System.Convert.ToString((int)menuItemType);
            row.Cells.Add(cell);
            cell.Style[HtmlTextWriterStyle.PaddingTop] = "4px";
            cell.Text = GetHideMenuText(menuItemType);
            cell.Style[HtmlTextWriterStyle.Display] = "none";
            cell.Style[HtmlTextWriterStyle.WhiteSpace] = "nowrap";
        }

        private void InitializeActionMenuItemsTypeList(SPList list)
        {
            // Every enum value is offered to ActionMenuControl.CanDisplayActionMenuItem, and only
            // those it accepts for this list are kept, in the order Enum.GetValues returns them.
            Array arrMenuItemTypes = Enum.GetValues(typeof(ActionMenuItemType));
            for (int i = 0; i < arrMenuItemTypes.Length; i++)
            {
                ActionMenuItemType menuItemType = (ActionMenuItemType)arrMenuItemTypes.GetValue(i);
                if (ActionMenuControl.CanDisplayActionMenuItem(list, menuItemType))
                {
                    this.actionMenuItemsTypeList.Add(menuItemType);
                }
            }
        }

        private string GetDisplayMenuStateJavascript()
        {
            string script = string.Format("ElriFen_PG_DisplayMenuState('{0}', '{1}', '{2}');",
                this.DisplayStateTable.ClientID, this.ValueField.ClientID, this.AllVisibleCell.ClientID);

            return script;
        }

        private string GetMenuItemsContext()
        {
            MenuItemData[] arrMenu = new MenuItemData[this.contextMenu.MenuItemDic.Count];
            int index = 0;            
            MenuItemData menuItemData;

            foreach (ActionMenuItemControl menuItemControl in this.contextMenu.MenuItemDic.Values)
            {
                menuItemData = null;

                // The main item gets the handler for the whole menu and every other item the
                // per-item handler; both then call ElriFen_PG_RefreshValueFieldValue. The array is
                // sized to the dictionary count and filled in its enumeration order.
                if (menuItemControl.IsMain)
                {
                    menuItemData = new MenuItemData(
                        menuItemControl.MenuItemClientID,
                        menuItemControl.CheckBoxClientID,
                        "ElriFen_PG_ChangeHideActionMenu(); ElriFen_PG_RefreshValueFieldValue();");
                }
                else
                {
                    menuItemData = new MenuItemData(
                        menuItemControl.MenuItemClientID,
                        menuItemControl.CheckBoxClientID,
                        "ElriFen_PG_ChangeHideActionMenuItem(); ElriFen_PG_RefreshValueFieldValue();");
                }

                arrMenu[index] = menuItemData;
                index++;
            }

            // Serialized as a JavaScript array of object literals and inserted unquoted into the
            // Show call.
            return JsonConverter.ToJSON(arrMenu);
        }

        private string GetAppendMouseOutMouseOverScript()
        {
            // Hooks mouseleave and mouseenter on HideMenuTable to AddHideAllMenus and
            // RemoveHideAllMenus, passing the function references rather than calls.
            string script = string.Format("ElriFen_PG_ContextMenu.attachEventForElementID('{0}', 'mouseleave', ElriFen_PG_ContextMenu.AddHideAllMenus, false); ElriFen_PG_ContextMenu.attachEventForElementID('{0}', 'mouseenter', ElriFen_PG_ContextMenu.RemoveHideAllMenus, false);",
                this.HideMenuTable.ClientID);

            return script;
        }
    }
}
