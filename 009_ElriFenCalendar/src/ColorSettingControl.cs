/*
 * A user control lets the user choose between a default color pair and custom background and text
 * colors, with a preview bar. A radio list built in OnInit switches between the two modes. Two
 * ColorPickerControl children hold the background and text colors and are pointed at the preview
 * in OnPreRender, before they render their own scripts. ByDefault, Color and ColorOfText read and
 * write those children, and the default mode forces a white background with black text.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ElriFen.Calendar
{
    /// <summary>
    /// colorSetting control
    /// </summary>
    public class ColorSettingControl : System.Web.UI.UserControl
    {
        public static readonly string ControlName = "ColorSettingControl.ascx";
        private static readonly string DefaultColor = "#FFFFFF";
        private static readonly string DefaultTextColor = "#000000";

        protected RadioButtonList ColorTypeRadioButtonList;
        protected ColorPickerControl ColorPicker;
        protected HtmlGenericControl ColorPickerPanel;
        protected ColorPickerControl ColorPickerText;
        protected Panel EventBarPreview;

        /// <summary>
        /// by Default == 0;
        /// </summary>
        public bool ByDefault
        {
            get
            {
                // Reads the raw posted form value rather than SelectedValue. On a request that
                // does not post this list, the property is therefore false.
                return Request.Form[this.ColorTypeRadioButtonList.UniqueID] == ((int)TypeRadioOption.DefaultColor).ToString();
            }

            set
            {
                // Choosing the default also resets both pickers. Choosing custom only switches the
                // radio and keeps the current colors.
                if(value)
                {
                    this.ColorTypeRadioButtonList.SelectedValue = ((int)TypeRadioOption.DefaultColor).ToString();
                    this.Color = DefaultColor;
                    this.ColorOfText = DefaultTextColor;
                }
                else
                this.ColorTypeRadioButtonList.SelectedValue = ((int)TypeRadioOption.CustomColor).ToString();
            }
        }

        public string Color
        {
            get { return this.ColorPicker.Color; }
            // The setter consults ByDefault, which reads the posted form. On a postback where the
            // default option was submitted, any value is replaced by DefaultColor; on a first
            // request the value is stored as given.
            set {
                if(!this.ByDefault)
                  this.ColorPicker.Color = value;
                else
                    this.ColorPicker.Color = DefaultColor;
            }
        }

        public string ColorOfText
        {
            get { return this.ColorPickerText.Color; }
            set
            {
                if (!this.ByDefault)
                    this.ColorPickerText.Color = value;
                else
                    this.ColorPickerText.Color = DefaultTextColor;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            InternalOnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        private void InternalOnInit(EventArgs e)
        {
            // Items are rebuilt in OnInit on every request so they exist before posted data
            // selects one of them.
            InitColorTypeList();
        }

        /// <summary>
        /// add event
        /// </summary>
        private void InternalOnPreRender(EventArgs e)
        {
            RegisterCss();
            RegisterJavaScript();
            SetCommonProperties();

            // The preview starts with the current picker colors, for example
            // color:#000000;background-color:#FFFFFF in default mode.
            this.EventBarPreview.Attributes.Add("style", string.Format("height:16px;width:200px;padding:8px;color:{0};background-color:{1}", 
                this.ColorPickerText.Color, this.ColorPicker.Color));

            // These must be set here because a parent's PreRender runs before its children's, and
            // each picker builds its click script from these values in its own PreRender. One
            // picker writes backgroundColor and the other writes color, both on the same preview
            // element.
            this.ColorPicker.PreviewControlId = this.EventBarPreview.ClientID;
            this.ColorPicker.ColorStoreAttr = "backgroundColor";

            this.ColorPickerText.PreviewControlId = this.EventBarPreview.ClientID;
            this.ColorPickerText.ColorStoreAttr = "color";
        }

        private void RegisterCss()
        {
            Microsoft.SharePoint.WebControls.CssRegistration.Register("themev4.css");
        }

        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string scirptIneKey = "jQueryScript";
            string scriptUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), scirptIneKey))
                this.Page.ClientScript.RegisterClientScriptInclude(type, scirptIneKey, scriptUrl);

            scirptIneKey = "ColorSettingScript";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/colorsetting.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, scirptIneKey))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(type, scirptIneKey, scriptUrl);
            }
            // The client handler receives the picker panel id so it can show or hide that panel
            // when the mode changes.
            this.ColorTypeRadioButtonList.Attributes["onclick"] = string.Format("SPB_ColorSettingControl_ColorTypeChanged(this, '{0}')",this.ColorPickerPanel.ClientID);
        }

        private void SetCommonProperties()
        {
            // The server applies the same rule when rendering: the panel is hidden in default mode
            // and shown otherwise.
            if (this.ColorTypeRadioButtonList.SelectedValue == ((int)TypeRadioOption.DefaultColor).ToString())
            {
                this.ColorPickerPanel.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else
            {
                this.ColorPickerPanel.Style[HtmlTextWriterStyle.Display] = "";
            }
        }

        private void InitColorTypeList()
        {
            // Clearing first keeps the list from doubling if it was already populated from markup
            // or by an earlier call.
            this.ColorTypeRadioButtonList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColorSettingControlDefaultColorOption);
            item.Value = ((int)TypeRadioOption.DefaultColor).ToString();
            this.ColorTypeRadioButtonList.Items.Add(item);

            item = new ListItem();
            item.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColorSettingContorlCustomColorOption);
            item.Value = ((int)TypeRadioOption.CustomColor).ToString();
            this.ColorTypeRadioButtonList.Items.Add(item);
        }
    }
}
