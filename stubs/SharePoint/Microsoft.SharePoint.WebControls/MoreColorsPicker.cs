// Stand-in for Microsoft.SharePoint.WebControls.MoreColorsPicker, which no registry serves:
// a colour input (hex value like #RRGGBB, id <ClientID>_colorValue) whose value comes back on post back.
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
            // The value box has SharePoint's id for it (<id>_colorValue), which the pages' scripts read.
            writer.Write("<input type=\"text\" class=\"ms-input\" maxlength=\"7\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_colorValue\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(ColorValue ?? string.Empty));
            writer.Write("\" />");
        }
    }
}
