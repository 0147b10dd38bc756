/*
 * Backs a modal color dialog: the starting color comes from the color query parameter with a #
 * prefixed, or stays #000000, and is pushed into the MoreColorsPicker on load. At render time the
 * picker's client set_colorValue is replaced so that only six-digit hex values update the hidden
 * value field and the new swatch. The OK button runs the same hex check and closes the dialog with
 * result 1 and the color, Cancel with 0.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.ApplicationPages;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ElriFen.Calendar
{
    public class ColorPickerPage : LayoutsPageBase
    {
        protected MoreColorsPicker ColorPicker;
        protected HtmlInputButton OkButton;
        protected HtmlInputButton CancelButton;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (!string.IsNullOrEmpty(this.Request.Params["color"]))
            {
                // E.g. ?color=FF0000 gives #FF0000; without the parameter the field's #000000
                // default stays.
                this.colorValue = string.Format("#{0}", this.Request.Params["color"].ToString());
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.ColorPicker.ColorValue = this.colorValue;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RegisterJavaScript();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            // Emitted after the base output so it replaces the prototype method once the picker
            // script has defined it; the pattern accepts # plus six hex digits in either case.
            String script = string.Format(@"<script type=""text/javascript"">SP.Application.UI.MoreColorsPicker.prototype.set_colorValue = function(value){{if(/^#[0-9A-F]{{6}}$/i.test(value)){{ spbCR('#{0}_colorValue').val(value); spbCR(""div[class='new']"").attr('style', 'background-color: ' + value); }} }};</script>",
                this.ColorPicker.ClientID);
            writer.Write(script);
        }

        private void RegisterJavaScript()
        {
            Type cstype = this.GetType();
            string key = "jQueryScript";
            String jQueryUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(cstype, key))
            {
                Page.ClientScript.RegisterClientScriptInclude(cstype, key, jQueryUrl);
            }

            key = "ColorPickerScript";
            string function = string.Format("function ColorPickerOnLoad(){{spbCR(\"div[class='old'],[class='new']\").attr('style', 'background-color: {0};');spbCR(\"#oldColorValue\").val('{0}');}}", HttpUtility.JavaScriptStringEncode(this.colorValue));

            Page.ClientScript.RegisterClientScriptBlock(cstype, key, function, true);

            key = "ColorPickerStartupScript";
            // Queued in _spBodyOnLoadFunctionNames so ColorPickerOnLoad paints the old and new
            // swatches and fills oldColorValue when the SharePoint body load runs.
            function = "_spBodyOnLoadFunctionNames.push('ColorPickerOnLoad');";
            Page.ClientScript.RegisterStartupScript(cstype, key, function, true);

            this.OkButton.Attributes["onclick"] = string.Format("var color = document.getElementById('{0}_colorValue').value; if(!/^#[0-9A-F]{{6}}$/i.test(color)){{alert('{1}');}} else {{ window.frameElement.commonModalDialogClose(1, color);}}",
                this.ColorPicker.ClientID,
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColorSettingPageErrorMessageInvalidColor));
            // Cancel closes the dialog with result 0 and value 0.
            this.CancelButton.Attributes["onclick"] = "window.frameElement.commonModalDialogClose(0, 0);";
        }

        private string colorValue = "#000000";
    }
}
