/*
 * A user control lets the user pick a color. The value lives in a hidden input and is shown as the
 * background of a displayer panel. At prerender it registers jQuery and the color picker script,
 * then wires the panel and link to open a picker dialog page. The dialog receives the client
 * elements plus the preview control and style attribute configured by the host. PreviewControlId
 * and ColorStoreAttr must therefore be set before this control's OnPreRender runs.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
namespace ElriFen.Calendar
{
    public class ColorPickerControl : System.Web.UI.UserControl
    {
        public static readonly string ControlName = "ColorPickerControl.ascx";
        
        private string _previewControlId;

        protected HtmlGenericControl ColorPickerPanel;
        protected HtmlGenericControl ColorDisplayerPanel;
        protected HtmlAnchor ColorPickerLink;
        protected EncodedLiteral ColorPickerLinkEncodedLiteral;
        protected HtmlInputHidden ColorValueHidden;

        public string ColorStoreAttr
        {
            get { return _colorStoreAttr; }
            set { _colorStoreAttr = value; }
        }
        private string _colorStoreAttr;

        public string PreviewControlId
        {
            get { return _previewControlId; }
            set { _previewControlId = value; }
        }

        /// <summary>
        /// Reading returns whatever the hidden input holds, including a value posted back from the
        /// client. Writing updates both the hidden input and the swatch background so the two stay
        /// in step.
        /// </summary>
        public string Color
        {
            get { return this.ColorValueHidden.Value; }
            set
            {
                this.ColorValueHidden.Value = value;
                this.ColorDisplayerPanel.Style[HtmlTextWriterStyle.BackgroundColor] = value;
            }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        private void InternalOnPreRender(EventArgs e)
        {
            RegisterJavaScript();
            SetCommonProperties();
        }

        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string scirptIneKey = "jQueryScript";
            string scriptUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), scirptIneKey))
                this.Page.ClientScript.RegisterClientScriptInclude(type, scirptIneKey, scriptUrl);

            scirptIneKey = "CalendarSettingScript";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/colorpicker.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, scirptIneKey))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(type, scirptIneKey, scriptUrl);
            }

            // Doubled braces are escapes in string.Format, so the result is a JavaScript object
            // literal such as {displayer: document.getElementById('x'), ...}. The preview id and
            // attribute name come from the properties set by the host.
            string configs = string.Format(@"{{displayer: document.getElementById('{0}'),
                                        valueContainer: document.getElementById('{1}'),
                                        previewControl:document.getElementById('{2}'),
                                        colorAttribute:'{3}'}}",
                                        this.ColorDisplayerPanel.ClientID,
                                        this.ColorValueHidden.ClientID,
                                        this.PreviewControlId,
                                        this.ColorStoreAttr);
            // The dialog URL is built from the current web's URL, so the picker page resolves
            // under the site the control is rendered in.
            string clickPanelScript = string.Format("SPB_ColorPickerControl_ShowColorPicker('{0}', '{1}', {2});"
                    , ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColorPickerDialogTitle)
                    , string.Format("{0}/_layouts/15/ElriFen.Calendar/ColorPickerPage.aspx", SPContext.Current.Web.Url)
                    , configs);

            // Panel and link share the same handler, so clicking either opens the same dialog.
            this.ColorPickerPanel.Attributes["onclick"] = clickPanelScript;
            this.ColorPickerLink.Attributes["onclick"] = clickPanelScript;
        }

        private void SetCommonProperties()
        {
        }
    }
}
