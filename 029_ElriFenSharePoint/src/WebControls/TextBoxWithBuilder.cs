/*
 * Composite web control that pairs a text box with a "..." button for a property grid.
 * CreateChildControls gives the children IDs and styles. It also adds client script, so focusing
 * the box shows the button and leaving the button hides it. Clicking the button calls
 * MSOPGrid_doBuilder with zoombldr.aspx and the box's element ID. GetUniqueId joins this control's
 * client ID with a child's client ID to name elements in that script.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Web.UI.HtmlControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.SharePoint.WebControls
{
    public class TextBoxWithBuilder : CompositeControl
    {
        private TextBox editor;
        private HtmlButton builder;

        public TextBoxWithBuilder()
        {
            this.editor = new TextBox();
            this.builder = new HtmlButton();

            this.builder.Visible = true;
        }

        protected override void CreateChildControls()
        {
            this.editor.ID = "editor";
            this.editor.CssClass = "UserInput";
            this.editor.Attributes["ms-TlPnWiden"] = "true";

            // Leaves 22 units for the button. For example, a Width of 200 gives a box 178 pixels
            // wide; at 22 or less the box keeps its default width.
            if (this.Width.Value > 22)
                this.editor.Width = new Unit(this.Width.Value - 22);

            this.builder.ID = "textbuilder";
            this.builder.InnerText = "...";
            this.builder.Attributes["class"] = "ms-PropGridBuilderButton";
            this.builder.Visible = true;

            this.editor.Attributes["ondeactivate"] = string.Format("MSOTlPn_prevBuilder={0};", GetUniqueId(this.builder));
            this.editor.Attributes["onfocusin"] = string.Format("MSOPGrid_BuilderVisible({0})", GetUniqueId(this.builder));

            string locale = SPContext.Current.Web.Locale.Name;
            // When the web URL is "/", the prefix is empty, so the page path becomes
            // "/_layouts/1033/zoombldr.aspx".
            string subsite = SPContext.Current.Web.Url == "/" ? "" : SPContext.Current.Web.Url;
            string url = string.Format("{0}/_layouts/1033/zoombldr.aspx", subsite);
            this.builder.Attributes.Add("onclick",
               string.Format("javascript:MSOPGrid_doBuilder('{0}?culture={1}', {2}, 'dialogHeight:340px;dialogWidth:430px;help:no;status:no;resizable:yes');",
                   url,
                   locale,
                   GetUniqueId(this.editor)));
            this.builder.Attributes["onfocusout"] = "this.style.display='none';";

            this.Controls.Add(this.editor);
            this.Controls.Add(new LiteralControl("&nbsp;"));
            this.Controls.Add(this.builder);
        }
        private string GetUniqueId(Control ctrl)
        {
            // For example, client ID "tp1" and child "editor" give "tp1_editor".
            return string.Format("{0}_{1}", this.ClientID, ctrl.ClientID);
        }

        /// <summary>
        /// Reads and writes the inner box directly. This works before CreateChildControls because
        /// the box is created in the constructor.
        /// </summary>
        public string Text
        {
            set
            {
                editor.Text = value;
            }
            get
            {
                return editor.Text;
            }
        }
    }
}
