/*
 * Renders a warning notice: a 16-pixel warning icon followed by a message, shown either as a
 * hyperlink that opens in a new window or as plain text, depending on DisplayMode.
 * CreateChildControls builds the three child controls. OnPreRender fills them from the properties
 * and registers the embedded stylesheet link once per page. RenderContents then writes them inside
 * the outer div as two table-cell spans. DisplayMode must be set before pre-render, because its
 * getter throws while unset and ImageUrl and the link or label visibility all read it.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.License
{
    public class LicenseControl : CompositeControl
    {
        #region properties and fields
        Image warningImage;
        HyperLink licenseMessageHyperLink;
        Label licenseMessageLabel;
        /// <summary>
        /// Nullable so that an unset mode can be detected; the DisplayMode getter throws while this
        /// is null.
        /// </summary>
        MessageDisplayMode? displayMode = null;
        bool showWarningImage = true;
        /// <summary>
        /// Empty means no URL was chosen yet; the ImageUrl getter fills in a default on first read
        /// and keeps it.
        /// </summary>
        string imageUrl = string.Empty;
        string licenseMesssage = string.Empty;
        string licenseLinkUrl = string.Empty;
        /// <summary>
        /// Embedded resource names, turned into URLs by ClientScript.GetWebResourceUrl against the
        /// control's runtime type.
        /// </summary>
        static readonly string WarningImageRedResourceKey = "ElriFen.License.Images.warning1.png";
        static readonly string WarningImageYellowResourceKey = "ElriFen.License.Images.warning2.gif";

        static readonly string BackgroundImageKey = "ElriFen.License.Images.bgximg.png";
        static readonly string CssKey = "ElriFen.License.Css.LicenseControl.css";

        [Category("License")]
        [DefaultValue(MessageDisplayMode.Link)]
        public MessageDisplayMode DisplayMode
        {
            get
            {
                // The DefaultValue attribute does not set the field, so an unset mode still throws
                // here instead of falling back to Link.
                if (!displayMode.HasValue)
                {
                    throw new NullReferenceException(string.Format("Set a value for the DisplayMode property of {0}.", this.ID));
                }
                return displayMode.Value;
            }
            set
            {
                displayMode = value;
            }
        }
        [Category("License")]
        [DefaultValue("")]
        public string ImageUrl
        {
            get
            {
                // Lazy default: Text mode gets the yellow resource and Link mode the red one. The
                // result is stored, so a later DisplayMode change does not alter it unless
                // ImageUrl is set back to empty. Reading this before DisplayMode is set throws.
                if (string.IsNullOrEmpty(imageUrl))
                {
                    imageUrl = ShowMessageAsText() ? YellowWarningImageUrl : RedWarningImageUrl;
                }

                return imageUrl;
            }
            set
            {
                imageUrl = value;
            }
        }
        [DefaultValue(true)]
        [Category("License")]
        public bool ShowWarningImage
        {
            get
            {
                return showWarningImage;
            }
            set
            {
                showWarningImage = value;
            }
        }
        [DefaultValue("")]
        [Category("License")]
        public string LicenseMesssage
        {
            get
            {
                return licenseMesssage;
            }
            set
            {
                licenseMesssage = value;
            }
        }
        [DefaultValue("")]
        [Category("License")]
        public string LicenseLinkUrl
        {
            get
            {
                return licenseLinkUrl;
            }
            set
            {
                licenseLinkUrl = value;
            }
        }

        /// <summary>
        /// Goes through Page, so it can only be read once the control belongs to a page.
        /// </summary>
        public string RedWarningImageUrl
        {
            get
            {
                return Page.ClientScript.GetWebResourceUrl(GetType(), WarningImageRedResourceKey);
            }
        }
        public string YellowWarningImageUrl
        {
            get
            {
                return  Page.ClientScript.GetWebResourceUrl(GetType(), WarningImageYellowResourceKey);
            }
        }

        /// <summary>
        /// Makes the outer element written by the base class a div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
        #endregion

        #region public method & override method
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // The built-in class, the embedded background image and the border colour apply only
            // when no CssClass was given; a supplied CssClass replaces all of them. Padding is
            // always added.
            if (string.IsNullOrEmpty(this.CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ElriFen-License-LicenseControl");
                string backgroundImageResource = Page.ClientScript.GetWebResourceUrl(GetType(), BackgroundImageKey);

                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundImage, string.Format("url({0})", backgroundImageResource));
                writer.AddStyleAttribute("background-repeat", "repeate-x");
                writer.AddStyleAttribute("background-position", "0px -260px");
                writer.AddStyleAttribute("border-color", "#caac09");
            }
            writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "2px 4px 2px 4px");
            // Attributes queued on the writer above land on the div opened by this call, so they
            // must be added before it.
            base.RenderBeginTag(writer);
        }
        #endregion
        #region protected method & override method
        protected override void CreateChildControls()
        {
            // Removes earlier children so that creating the children again does not duplicate
            // them.
            Controls.Clear();

            warningImage = new Image();
            warningImage.ID = "WarningImage";
            warningImage.Width = new Unit(16, UnitType.Pixel);
            warningImage.Height = new Unit(16, UnitType.Pixel);

            licenseMessageHyperLink = new HyperLink();
            licenseMessageHyperLink.ID = "LicenseMessageHyperLink";

            licenseMessageLabel = new Label();
            licenseMessageLabel.ID = "LicenseInformationLabel";

            Controls.Add(warningImage);
            Controls.Add(licenseMessageHyperLink);
            Controls.Add(licenseMessageLabel);
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Makes sure the child fields are populated before they are configured below.
            EnsureChildControls();

            #region init children controls
            warningImage.Visible = ShowWarningImage;
            warningImage.ImageUrl = ImageUrl;
            warningImage.Style[HtmlTextWriterStyle.Padding] = "1px 1px 1px 1px";
            warningImage.Attributes.Add("border", "0px");
            warningImage.Attributes.Add(HtmlTextWriterStyle.VerticalAlign.ToString(),"middle");
            // Exactly one of link and label is visible for Link or Text mode; for any other enum
            // value both are hidden and only the image renders.
            licenseMessageHyperLink.Visible = ShowMessageAsLink();
            licenseMessageHyperLink.Text = LicenseMesssage;
            licenseMessageHyperLink.NavigateUrl = LicenseLinkUrl;
            licenseMessageHyperLink.Style[HtmlTextWriterStyle.Padding] = "0px 0px 0px 0px";
            // Blur on focus drops the focus outline from the link, and target _blank opens
            // LicenseLinkUrl in a new window.
            licenseMessageHyperLink.Attributes.Add("onfocus", "this.blur();");
            licenseMessageHyperLink.Attributes.Add("class", "ms-input");
            licenseMessageHyperLink.Attributes.Add("target", "_blank");
            licenseMessageLabel.Visible = ShowMessageAsText();
            licenseMessageLabel.Text = LicenseMesssage;
            licenseMessageLabel.Attributes.Add("class", "ms-descriptiontext");
            #endregion
            // The LINK element is registered as a script block under a fixed key and the control
            // type, so several LicenseControls on one page add it only once.
            string cssResource = Page.ClientScript.GetWebResourceUrl(GetType(), CssKey);
            string cssLink = string.Format("<LINK rel=stylesheet type=text/css href='{0}'>", cssResource);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "licenseCss", cssLink);
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Layout is a div shown as a table-row with two table-cell spans, the first for the
            // image and the second for the message, both vertically centred on one line.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "table-row");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "table-cell");
            writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            // RenderControl writes nothing when ShowWarningImage made the image invisible, leaving
            // this cell empty.
            warningImage.RenderControl(writer);
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "table-cell");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            // Visibility set in OnPreRender decides which message control is written; the cell
            // stays empty when neither is visible.
            if (licenseMessageHyperLink.Visible)
            {
                licenseMessageHyperLink.RenderControl(writer);
            }
            else if (licenseMessageLabel.Visible)
            {
                licenseMessageLabel.RenderControl(writer);
            }
            writer.RenderEndTag();

            writer.RenderEndTag();
        }
        #endregion
        #region private method
        /// <summary>
        /// Both helpers go through DisplayMode and so throw when no mode was set.
        /// </summary>
        bool ShowMessageAsText()
        {
            return DisplayMode == MessageDisplayMode.Text;
        }
        bool ShowMessageAsLink()
        {
            return DisplayMode == MessageDisplayMode.Link;
        }
        #endregion
    }   
}
