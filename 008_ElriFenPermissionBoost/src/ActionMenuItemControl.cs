/*
 * Renders one row of the action menu: an icon, a label and a check box inside a table whose
 * attributes carry the item type and whether it is the main item. InitializeControl writes those
 * values, and the MenuItemType and IsMain properties read them back from the same attributes.
 * ClientOnClick is kept in view state and copied onto the check box when the control loads.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.PermissionBoost
{
    public class ActionMenuItemControl : System.Web.UI.UserControl
    {
        protected HtmlTable MenuItemTable;
        protected HtmlTableCell MenuItemImageCell;
        protected Image MenuItemImage;
        protected Label MenuItemLabel;
        protected CheckBox MenuItemCheckBox;

        public void InitializeControl(string title, string imageUrl, ActionMenuItemType menuItemType, bool isMain)
        {
            // A null or empty URL falls back to blank.gif.
            if (!string.IsNullOrEmpty(imageUrl))
            {
                MenuItemImage.ImageUrl = imageUrl;
            }
            else
            {
                MenuItemImage.ImageUrl = "/_layouts/images/blank.gif";
            }
            MenuItemLabel.Text = title;
            // Stored as the enum's integer in text form; MenuItemType parses it back.
            MenuItemTable.Attributes["itemtype"] = Convert.ToString((int)menuItemType);
            // Lower-cased to "true" or "false"; IsMain reads it with bool.Parse, which throws if
            // InitializeControl has not set it.
            MenuItemTable.Attributes["ismain"] = isMain.ToString().ToLower();
        }

        public string MenuItemClientID
        {
            get { return MenuItemTable.ClientID; }
        }

        public string ClientOnClick
        {
            get
            {
                object clientOnClick = this.ViewState["ClientOnClick"];
                if (clientOnClick == null)
                {
                    return string.Empty;
                }
                return clientOnClick.ToString();
            }
            set { this.ViewState["ClientOnClick"] = value; }
        }

        public string CheckBoxClientID
        {
            get { return MenuItemCheckBox.ClientID; }
        }

        public int MenuItemType
        {
            get
            {
                // Returns 0 when the attribute is missing or not a number, because the parse error
                // is swallowed.
                int itemType = 0;
                try
                {
                    itemType = Convert.ToInt32(MenuItemTable.Attributes["itemtype"]);
                }
                catch
                {
                }
                return itemType;
            }
        }

        public bool IsMain
        {
            get { return bool.Parse(MenuItemTable.Attributes["ismain"]); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // ClientOnClick must be set before this runs to reach the check box; when it is unset
            // the onclick attribute is the empty string.
            MenuItemCheckBox.Attributes["onclick"] = ClientOnClick;
        }
    }
}
