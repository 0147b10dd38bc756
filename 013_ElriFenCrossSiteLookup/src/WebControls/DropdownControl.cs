/*
 * Renders a single-choice picker with four parts: a hidden input for the chosen value, a text
 * input for its text, a dropdown image and an options div. The input and image sit in a two-cell
 * table, and an embedded script drives the picker. CreateChildControls builds the parts, and
 * OnInit and OnLoad force it early so SelectValue, SelectText and OptionResources can reach the
 * inputs. OnPreRender registers shared CSS and a resource object. It also writes each part's
 * client ID onto the control's own attributes so client code can find the parts.
 */
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using ElriFen.CrossSiteLookup.Resource;

namespace ElriFen.CrossSiteLookup.WebControls
{
    /// <summary>
    /// 给选择页面 展示选择项的类
    /// </summary>
    public class DropdownControl : LookupValueSelectControl
    {
        protected static string SELECTVALUE = "SelectValue";
        protected static string DROPDOWNRESOURCES = "DropdownResources";
        protected static string SELECTTEXT = "SelectText";
        protected static string DROPDOWNIMG = "DropdownImg";
        protected static string DROPDOWNOPTIONS = "DropdownOptions";
        private static string CONTROL_SUFFIX = "_control";

        protected static readonly string DROPDOWN_IMAGE = "ElriFen.CrossSiteLookup.WebControls.images.dropdown.gif";
        protected static readonly string DROPDOWN_IMAGE_HOVER = "ElriFen.CrossSiteLookup.WebControls.images.dropdownhover.jpg";
        protected static readonly string DROPDOWN_IMAGE_CLICK = "ElriFen.CrossSiteLookup.WebControls.images.dropdownclick.jpg";

        protected static readonly int DefaultWidth = 200;
        private static string Ticks = System.DateTime.Now.Ticks.ToString();

        protected HtmlInputHidden HiddenSelectValue;
        protected HtmlInputText InputText;
        protected HtmlGenericControl DropdownOptions;
        protected HtmlImage DropdownImage;

        /// <summary>
        /// Value and text live in the two inputs rather than in fields, so they work only after
        /// CreateChildControls has run.
        /// </summary>
        public override string SelectValue
        {
            get
            {
                return HiddenSelectValue.Value;
            }
            set
            {
                HiddenSelectValue.Value = value;
            }
        }
        
        public override string SelectText
        {
            get
            {
                return InputText.Value;
            }
            set
            {
                InputText.Value = value;
            }
        }

        /// <summary>
        /// Write-only. The "choices" attribute gets the none text and "|0" first, then "|" and the
        /// given value; a null or empty value leaves only the none text and "|0".
        /// </summary>
        public override string OptionResources
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    InputText.Attributes.Add("choices", CrossSiteLookupFieldEditorRes.DefaultValueNone + "|0");
                }
                else
                {
                    InputText.Attributes.Add("choices", CrossSiteLookupFieldEditorRes.DefaultValueNone + "|0|" + value);
                }
            }
        }

        public string InputTextId
        {
            get { return InputText.ClientID; }
        }

        /// <summary>
        /// Building the children during Init means properties set later in the lifecycle land on
        /// inputs that already exist.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The default width of 200 applies only when no width was set.
            if (Width == Unit.Empty) { Width = DefaultWidth; }

            HiddenSelectValue = new HtmlInputHidden();
            InputText = new HtmlInputText();
            InputText.ID = "DropDownInput";
            // With view state off, the shown text is not kept in view state; it returns only
            // through posted form data or SelectText.
            InputText.EnableViewState = false;

            DropdownOptions = new HtmlGenericControl("div");
            DropdownImage = new HtmlImage();
            // Relative positioning anchors any absolutely positioned children to this control's
            // box.
            Attributes.CssStyle.Add(HtmlTextWriterStyle.Position, "relative");
            Controls.Add(HiddenSelectValue);       
    
            var begtable = new LiteralControl();
            // The literals open and close a table around the input and the image, so the order of
            // Controls.Add calls is the markup order.
            begtable.Text="<table cellpadding=\"0\" style=\"border-width:0; border-collapse:collapse; width:100%;\"><tr><td style=\"width:184px;\">";
            Controls.Add(begtable);       

            InputText.Style.Add(HtmlTextWriterStyle.Width, "184px");
            InputText.Attributes.Add("autocomplete", "off");
            InputText.Style.Add(HtmlTextWriterStyle.FontSize, "8pt");
            InputText.Style.Add("box-sizing","border-box");
            InputText.Style.Add("-moz-box-sizing", "border-box");
            Controls.Add(InputText);

            var endtd=new LiteralControl();
            endtd.Text="</td><td>";            
            Controls.Add(endtd);       

            // Only the plain image becomes src; the hover and click image URLs go into custom
            // attributes.
            DropdownImage.Src = WebResources(DROPDOWN_IMAGE);
            DropdownImage.Attributes.Add("hoversrc", WebResources(DROPDOWN_IMAGE_HOVER));
            DropdownImage.Attributes.Add("clicksrc", WebResources(DROPDOWN_IMAGE_CLICK));
            DropdownImage.Style.Add(HtmlTextWriterStyle.Display, "block");
            Controls.Add(DropdownImage);

            var endtable = new LiteralControl();
            endtable.Text="</td></tr></table>";
            Controls.Add(endtable);

            DropdownOptions.Attributes.CssStyle.Add(HtmlTextWriterStyle.ZIndex, "1000");
            DropdownOptions.Style.Add(HtmlTextWriterStyle.OverflowX, "hidden");
            DropdownOptions.Style.Add(HtmlTextWriterStyle.OverflowY, "auto");
            DropdownOptions.Style.Add("box-sizing", "border-box");
            DropdownOptions.Style.Add("-moz-box-sizing", "border-box");
            Controls.Add(DropdownOptions);
            // The script URL is looked up in the assembly of the control's runtime type. The fixed
            // key includes it once per page, even with several dropdowns.
            var script= this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "ElriFen.CrossSiteLookup.EmbeddedJS.DropdownControl.js");
            if (!string.IsNullOrEmpty(script))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), "SPB_DropDownControlJS", script);
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            this.EnsureChildControls();
        }

        /// <summary>
        /// render css for the control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            var sb = new StringBuilder();
            sb.AppendLine("<style type=\"text/css\">");
            sb.AppendLine("ul.spb-dropdown-options{font-size: 8pt;list-style-type:none; padding-left:0px; margin:0 0 0 0;background-color:White;color:#000000;overflow: hidden;}");
            sb.AppendLine(".spb-dropdown-options li{display:block; text-align:left; height:15px;cursor:default;white-space: nowrap;line-height:15px;}");
            sb.AppendLine("li.spb-dropdown-selectoption{ background-color:#3399ff;color:#ffffff;}");
            sb.AppendLine("li.spb-dropdown-showmore{ color:#3399ff;cursor:pointer;}");
            sb.AppendLine("</style>");
            // The fixed key means the style block is emitted once per page, however many dropdowns
            // render.
            this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "SPB_DROPDOWN_CSS", sb.ToString());

            //SelectValue是取值的地方，SelectText是取显示文本的地方。
            Attributes.Add(SELECTVALUE, HiddenSelectValue.ClientID);
            // These are the outer control's attributes. Each holds the client ID of one child, so
            // client code can locate every part from the outer element.
            Attributes.Add(SELECTTEXT, InputText.ClientID);
            Attributes.Add(DROPDOWNIMG, DropdownImage.ClientID);
            Attributes.Add(DROPDOWNOPTIONS, DropdownOptions.ClientID);

            // MultiItemPicker registers the same object under the same page type and key, so the
            // block is emitted once per page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("spbLookupSelectControlResource"))
            {
                StringBuilder resourceScript = new StringBuilder();
                resourceScript.Append("var spbLookupSelectControlResource={");
                resourceScript.AppendFormat("'{0}':'{1}' ,", "ShowMore", LookupSelectControlRes.ShowMore.Replace("'", "\\'"));
                resourceScript.AppendFormat("'{0}':'{1}' ,", "NoMatch", LookupSelectControlRes.NoMatch.Replace("'", "\\'"));
                // The doubled brace in the format prints a single '}' that closes the object
                // literal.
                resourceScript.AppendFormat("'{0}':'{1}'}};", "None", LookupSelectControlRes.None.Replace("'", "\\'"));
                Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "spbLookupSelectControlResource", resourceScript.ToString(), true);
            }
        }

        /// <summary>
        /// Resolves an embedded resource name to the URL it is served from; it needs the control to
        /// be on a Page.
        /// </summary>
        private string WebResources(string key)
        {
            return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), key);
        }
    }
}
