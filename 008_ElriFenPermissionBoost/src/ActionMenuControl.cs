/*
 * Builds a hidden pop-up menu with one row for each action menu item type the given list supports.
 * InitializeControl walks every ActionMenuItemType value and keeps the ones
 * CanDisplayActionMenuItem allows for the list. For each kept type it loads an
 * ActionMenuItemControl through GetActionMenuItem, puts it in a new table row and records it in
 * MenuItemDic by type. Render wraps the table in an absolutely positioned, hidden div, so the menu
 * shows only once something on the client changes its visibility. InitializeControl should run
 * once per instance, because MenuItemDic rejects a second entry for the same type.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class ActionMenuControl : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Table ActionMenuItemsTable;

        public void InitializeControl(SPList list)
        {
            // Enum.GetValues returns the values sorted by their underlying number, so the menu
            // rows appear in that order.
            Array allActionMenuItem = Enum.GetValues(typeof(ActionMenuItemType));
            #region Add controls according to the action menu item types
            for (int i = 0; i < allActionMenuItem.Length; i++)
            {
                ActionMenuItemType menuItemType = (ActionMenuItemType)allActionMenuItem.GetValue(i);
                // A type rejected for this list gets no row and no MenuItemDic entry, so
                // MenuItemDic holds only the items that are displayed.
                if (!CanDisplayActionMenuItem(list, menuItemType))
                {
                    continue;
                }
                AddMenuItemInContext(menuItemType);
            }
            #endregion
        }

        /// <summary>
        /// This method will check the action menu item needs to be displayed according to the context.
        /// </summary>
        internal static bool CanDisplayActionMenuItem(SPList list, ActionMenuItemType menuItemType)
        {
            // Starts false, so any type not named in the switch is hidden.
            bool isCanDisplay = false;
            switch (menuItemType)
            {
                case ActionMenuItemType.ActionMenu:
                    // This type is always supported.
                    isCanDisplay = true;
                    break;
                case ActionMenuItemType.EditInDataSheetMenuItem:
                    // This type isn't supported.
                    isCanDisplay = false;
                    break;
                case ActionMenuItemType.OpenWithAccessMenuItem:
                    //Document libraries, surveys and web page libraries are not supported.
                    isCanDisplay = !(list is SPDocumentLibrary) && list.BaseTemplate != SPListTemplateType.Survey && list.BaseTemplate != SPListTemplateType.WebPageLibrary;
                    break;
                case ActionMenuItemType.OpenWithExplorerMenuItem:
                    // Only document library can add this type.
                    isCanDisplay = list is SPDocumentLibrary && list.BaseTemplate != SPListTemplateType.Survey && list.BaseTemplate != SPListTemplateType.WebPageLibrary;
                    break;
                case ActionMenuItemType.ExportToSpreadsheet:
                    // All List are supported
                    isCanDisplay = true;
                    break;
                case ActionMenuItemType.ViewRssFeedMenuItem:
                    // All List are supported
                    isCanDisplay = true;
                    break;
                case ActionMenuItemType.AlertMeMenuItem:
                    // All List are supported
                    isCanDisplay = true;
                    break;
                default:
                    break;
            }
            return isCanDisplay;
        }

        /// <summary>
        /// Keyed by item type; the Dictionary.Add call in AddMenuItemInContext throws on a repeated
        /// key, so each type can be added only once per control.
        /// </summary>
        Dictionary<ActionMenuItemType, ActionMenuItemControl> menuItemDic = new Dictionary<ActionMenuItemType, ActionMenuItemControl>();
        public Dictionary<ActionMenuItemType, ActionMenuItemControl> MenuItemDic
        {
            get { return menuItemDic; }
            set { menuItemDic = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // The outer div carries the control's ClientID so client script can find it, and it
            // starts hidden at the top-left corner, stacked above other content at z-index 103.
            writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, this.ClientID);
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.Position, "absolute");
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.ZIndex, "103");
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.Visibility, "hidden");
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.Top, "0");
            writer.AddStyleAttribute(System.Web.UI.HtmlTextWriterStyle.Left, "0");
            writer.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Div);
            // Background
            writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Class, "ms-MenuUIPopupBody");
            writer.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Div);


            // Writes the child controls, including ActionMenuItemsTable, inside the two divs
            // opened above.
            base.Render(writer);

            // Closes the inner background div first and then the outer positioned div, the reverse
            // of the order they were opened.
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        protected ActionMenuItemControl GetActionMenuItem(ActionMenuItemType menuItemType)
        {
            // Each call loads a fresh instance of the user control, so every menu row gets its own
            // item control.
            ActionMenuItemControl control =
                LoadControl("ActionMenuItemControl.ascx") as ActionMenuItemControl;
            switch (menuItemType)
            {
                case ActionMenuItemType.ActionMenu:
                    // Only the ActionMenu entry is passed isMain true; the other types pass false,
                    // and an empty icon path is later replaced by a blank image in the item
                    // control.
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), string.Empty, menuItemType, true);
                    break;
                case ActionMenuItemType.EditInDataSheetMenuItem:
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), "/_layouts/images/menudatasheet.gif", menuItemType, false);
                    break;
                case ActionMenuItemType.OpenWithAccessMenuItem:
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), "/_layouts/images/MenuDatabase.gif", menuItemType, false);
                    break;
                case ActionMenuItemType.OpenWithExplorerMenuItem:
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), string.Empty, menuItemType, false);
                    break;
                case ActionMenuItemType.ExportToSpreadsheet:
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), "/_layouts/images/MenuSpreadsheet.gif", menuItemType, false);
                    break;
                case ActionMenuItemType.ViewRssFeedMenuItem:
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), "/_layouts/images/MenuRSS.gif", menuItemType, false);
                    break;
                case ActionMenuItemType.AlertMeMenuItem:
                    control.InitializeControl(HideActionMenuControl.GetHideMenuText(menuItemType), "/_layouts/images/MenuAlert.gif", menuItemType, false);
                    break;
                default:
                    break;
            }
            return control;
        }

        private void AddMenuItemInContext(ActionMenuItemType menuItemType)
        {
            #region Add Action Menu Item in current context with special type
            System.Web.UI.WebControls.TableRow newRow = new System.Web.UI.WebControls.TableRow();
            // The row is attached to the table before its cell and item control are added, so the
            // control joins the page's control tree through the table.
            ActionMenuItemsTable.Rows.Add(newRow);
            System.Web.UI.WebControls.TableCell newCell = new System.Web.UI.WebControls.TableCell();
            newRow.Cells.Add(newCell);
            newCell.CssClass = "ms-MenuUIItemTableCell";
            ActionMenuItemControl control = GetActionMenuItem(menuItemType);
            newCell.Controls.Add(control);
            MenuItemDic.Add(menuItemType, control);
            #endregion
        }
    }
}
