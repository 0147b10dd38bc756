using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Hide action setting.
    /// </summary>
    public class HideActionSetting
    {
        /// <summary>
        /// Every item starts visible; a setting hides only what is set true.
        /// </summary>
        private bool hideActionMenu = false;
        private bool hideEditInDataSheetMenuItem = false;
        private bool hideOpenWithAccessMenuItem = false;
        private bool hideOpenWithExplorerMenuItem = false;
        private bool hideExportToSpreadsheetMenuItem = false;
        private bool hideViewRssFeedMenuItem = false;
        private bool hideAlertMeMenuItem = false;

        /// <summary>
        /// Gets or sets a value indicating whether [hide edit in data sheet menu item].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hide edit in data sheet menu item]; otherwise, <c>false</c>.
        /// </value>
        public bool HideEditInDataSheetMenuItem
        {
            get { return hideEditInDataSheetMenuItem; }
            set { hideEditInDataSheetMenuItem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide action menu].
        /// </summary>
        /// <value><c>true</c> if [hide action menu]; otherwise, <c>false</c>.</value>
        public bool HideActionMenu
        {
            get { return hideActionMenu; }
            set { hideActionMenu = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide open with access menu item].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hide open with access menu item]; otherwise, <c>false</c>.
        /// </value>
        public bool HideOpenWithAccessMenuItem
        {
            get { return hideOpenWithAccessMenuItem; }
            set { hideOpenWithAccessMenuItem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide open with explorer menu item].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hide open with explorer menu item]; otherwise, <c>false</c>.
        /// </value>
        public bool HideOpenWithExplorerMenuItem
        {
            get { return hideOpenWithExplorerMenuItem; }
            set { hideOpenWithExplorerMenuItem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide export to spreadsheet menu item].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hide export to spreadsheet menu item]; otherwise, <c>false</c>.
        /// </value>
        public bool HideExportToSpreadsheetMenuItem
        {
            get { return hideExportToSpreadsheetMenuItem; }
            set { hideExportToSpreadsheetMenuItem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide view rss feed menu item].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hide view rss feed menu item]; otherwise, <c>false</c>.
        /// </value>
        public bool HideViewRssFeedMenuItem
        {
            get { return hideViewRssFeedMenuItem; }
            set { hideViewRssFeedMenuItem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide alert me menu item].
        /// </summary>
        /// <value><c>true</c> if [hide alert me menu item]; otherwise, <c>false</c>.</value>
        public bool HideAlertMeMenuItem
        {
            get { return hideAlertMeMenuItem; }
            set { hideAlertMeMenuItem = value; }
        }

        #region Method define
        /// <summary>
        /// Determines whether the specified control is hidden control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>
        /// 	<c>true</c> if the specified control is hidden control; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsHiddenControl(Control control)
        {
            //Menu Item is ActionMenu
            if (IsActionMenu(control))
            {
                // The whole actions menu is tested by type, not id, so it matches any ActionsMenu
                // instance.
                return HideActionMenu;
            }

            //Menu Item is EditInDataSheet
            if (IsEditInDataSheetMenuItem(control))
            {
                return HideEditInDataSheetMenuItem;
            }

            //Menu Item is OpenWithAccess
            if (IsOpenWithAccessMenuItem(control))
            {
                return HideOpenWithAccessMenuItem;
            }

            //Menu Item is ExportToSpreadSheet
            if (IsExportToSpreadSheetMenuItem(control))
            {
                return HideExportToSpreadsheetMenuItem;
            }

            //Menu Item is view rss feed
            if (IsViewRssFeedMenuItem(control))
            {
                return HideViewRssFeedMenuItem;
            }

            //Menu Item is open with explorer
            if (IsOpenWithExplorer(control))
            {
                return HideOpenWithExplorerMenuItem;
            }

            //Menu Item is AlertMe
            if (IsAlertMeMenuItem(control))
            {
                return HideAlertMeMenuItem;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is hidden menu item by type] [the specified menu item type].
        /// </summary>
        /// <param name="menuItemType">Type of the menu item.</param>
        /// <returns>
        /// 	<c>true</c> if [is hidden menu item by type] [the specified menu item type]; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsHiddenMenuItemByType(ElriFen.PermissionBoost.ActionMenuItemType menuItemType)
        {
            // Unknown menu item types are never hidden.
            bool result = false;
            switch (menuItemType)
            {
                case ActionMenuItemType.ActionMenu:
                    result = HideActionMenu;
                    break;
                case ActionMenuItemType.EditInDataSheetMenuItem:
                    result = HideEditInDataSheetMenuItem;
                    break;
                case ActionMenuItemType.OpenWithAccessMenuItem:
                    result = HideOpenWithAccessMenuItem;
                    break;
                case ActionMenuItemType.OpenWithExplorerMenuItem:
                    result = HideOpenWithExplorerMenuItem;
                    break;
                case ActionMenuItemType.ExportToSpreadsheet:
                    result = HideExportToSpreadsheetMenuItem;
                    break;
                case ActionMenuItemType.ViewRssFeedMenuItem:
                    result = HideViewRssFeedMenuItem;
                    break;
                case ActionMenuItemType.AlertMeMenuItem:
                    result = HideAlertMeMenuItem;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Makes all menu item visible.
        /// </summary>
        internal void MakeAllMenuItemVisible()
        {
            HideActionMenu = false;
            HideEditInDataSheetMenuItem = false;
            HideOpenWithAccessMenuItem = false;
            HideOpenWithExplorerMenuItem = false;
            HideExportToSpreadsheetMenuItem = false;
            HideViewRssFeedMenuItem = false;
            HideAlertMeMenuItem = false;
        }

        /// <summary>
        /// Sets the state of the menu item by type.
        /// </summary>
        /// <param name="menuItemType">Type of the menu item.</param>
        internal void SetMenuItemStateByType(ElriFen.PermissionBoost.ActionMenuItemType menuItemType)
        {
            switch (menuItemType)
            {
                case ActionMenuItemType.ActionMenu:
                    HideActionMenu = true;
                    break;
                case ActionMenuItemType.EditInDataSheetMenuItem:
                    HideEditInDataSheetMenuItem = true;
                    break;
                case ActionMenuItemType.OpenWithAccessMenuItem:
                    HideOpenWithAccessMenuItem = true;
                    break;
                case ActionMenuItemType.OpenWithExplorerMenuItem:

                    HideOpenWithExplorerMenuItem = true;
                    break;
                case ActionMenuItemType.ExportToSpreadsheet:
                    HideExportToSpreadsheetMenuItem = true;
                    break;
                case ActionMenuItemType.ViewRssFeedMenuItem:
                    HideViewRssFeedMenuItem = true;
                    break;
                case ActionMenuItemType.AlertMeMenuItem:
                    HideAlertMeMenuItem = true;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Private Method
        /// <summary>
        /// Controls without an id never match, which avoids a null dereference; the id must match
        /// exactly, case included.
        /// </summary>
        internal static bool IsEditInDataSheetMenuItem(Control control)
        {
            if (null != control.ID)
            {
                return control.ID.Equals(SpecialControlID.EditInGridMenuItem);
            }

            return false;
        }

        internal static bool IsAlertMeMenuItem(Control control)
        {
            if (null != control.ID)
            {
                return control.ID.Equals(SpecialControlID.AlertMeMenuItem);
            }

            return false;
        }

        internal static bool IsViewRssFeedMenuItem(Control control)
        {
            if (null != control.ID)
            {
                return control.ID.Equals(SpecialControlID.ViewRssFeedMenuItem);
            }

            return false;
        }

        internal static bool IsOpenWithAccessMenuItem(Control control)
        {
            if (null != control.ID)
            {
                return control.ID.Equals(SpecialControlID.OpenWithAccessMenuItem);
            }

            return false;
        }

        internal static bool IsExportToSpreadSheetMenuItem(Control control)
        {
            if (null != control.ID)
            {
                return control.ID.Equals(SpecialControlID.ExportToSpreadsheetMenuItem);
            }

            return false;
        }

        private bool IsOpenWithExplorer(Control control)
        {
            if (null != control.ID)
            {
                return control.ID.Equals(SpecialControlID.OpenInExplorer);
            }

            return false;
        }

        internal static bool IsActionMenu(Control control)
        {
            return control is ActionsMenu;
        }
        #endregion
    }
}
