// Stand-in for Microsoft.SharePoint.WebControls.MoreColorsPicker, which no registry serves:
// a colour input (hex value like #RRGGBB, its id the control's client ID + "_colorValue") whose value comes back on
// post back, with a colour chooser, the old and new colours' swatches (div.old, div.new) and the old value
// (#oldColorValue); a choice goes to the client picker's set_colorValue (SP.Application.UI.MoreColorsPicker, SP.js).
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class MoreColorsPicker : Control, IPostBackDataHandler
    {
        private static readonly Regex HexColor = new Regex("^#[0-9A-Fa-f]{6}$");

        public string ColorValue { get; set; }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (posted == null || !HexColor.IsMatch(posted) || posted == ColorValue)
                return false;
            ColorValue = posted;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"old\"></div><div class=\"new\"></div><input type=\"hidden\" id=\"oldColorValue\" />");
            writer.Write("<input type=\"color\" id=\"" + ClientID + "_chooser\" value=\"" + (ColorValue != null && HexColor.IsMatch(ColorValue) ? ColorValue : "#000000") + "\" />");
            writer.Write("<input type=\"text\" class=\"ms-input\" maxlength=\"7\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_colorValue\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(ColorValue ?? string.Empty));
            writer.Write("\" />");
            writer.Write("<script type=\"text/javascript\">new SP.Application.UI.MoreColorsPicker(document.getElementById('" + ClientID + "_chooser'), document.getElementById('" + ClientID + "_colorValue'));</script>");
        }
    }
}
