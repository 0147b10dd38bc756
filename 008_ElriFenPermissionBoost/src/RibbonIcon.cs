/*
 * Renders one ribbon-style clickable icon as nested HTML: an anchor that carries the click script
 * and command, a container span, an icon span and an image. IconSize picks the CSS classes and
 * padding for each layer through the three Get...Class helpers, and a false Enabled adds a
 * greyed-out class. The properties only store values, and all output happens in Render.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.PermissionBoost;

namespace ElriFen.PermissionBoost
{
    public class RibbonIcon : WebControl
    {
        /// <summary>
        /// Top and Left default to zero pixels and are written as inline top/left styles on the
        /// image, which shifts it inside its floating span.
        /// </summary>
        private Unit top = new Unit(0, UnitType.Pixel);
        private Unit left = new Unit(0, UnitType.Pixel);
        private IconSize iconSize = IconSize.Large;
        private string imageUrl = string.Empty;
        private string clientClick = string.Empty;
        private string command = string.Empty;
        private string description = string.Empty;

        public IconSize IconSize
        {
            get { return iconSize; }
            set { iconSize = value; }
        }

        public Unit Top
        {
            get { return top; }
            set { top = value; }
        }

        public Unit Left
        {
            get { return left; }
            set { left = value; }
        }

        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }

        public string ClientClick
        {
            get { return clientClick; }
            set { clientClick = value; }
        }

        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }


        /// <summary>
        /// Attributes and styles queued by AddAttribute and AddStyleAttribute attach to the next
        /// RenderBeginTag, so each block of Add calls must stay directly above its tag. The four
        /// RenderEndTag calls at the end close the img, the inner span, the outer span and the
        /// anchor, in that order.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            string anchorClass = GetAnchorClass();
            writer.AddAttribute(HtmlTextWriterAttribute.Class, anchorClass);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, ProjectGlobal.VoidScript);
            // The click script is written twice: once as the live onclick handler and once as the
            // _onclick attribute beside _command, which exposes both to client script as plain
            // attributes.
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, this.clientClick);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
            writer.AddAttribute("_command", this.Command);
            writer.AddAttribute("_onclick", this.clientClick);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "auto");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "auto");
            // Medium icons drop the anchor's right padding here and get 2px padding on the
            // container below, while large icons keep the stylesheet defaults.
            if (this.IconSize == IconSize.Medium)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingRight, "0");
            }
            // The title tooltip is emitted only when Description is non-empty.
            if (!string.IsNullOrEmpty(this.Description))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Title, this.Description);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);


            string containerClass = GetContainerClass();
            writer.AddAttribute(HtmlTextWriterAttribute.Class, containerClass);
            if (this.IconSize == IconSize.Medium)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "2px");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            string iconClass = GetIconClass();
            writer.AddAttribute(HtmlTextWriterAttribute.Class, iconClass);
            // The icon span's id is the control's ClientID plus "_Float", for example
            // "ctl00_Icon1_Float", so it stays distinct from the anchor, which carries the bare
            // ClientID.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_Float", ClientID));
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            writer.AddAttribute(HtmlTextWriterAttribute.Src, this.ImageUrl);
            // Unit.ToString writes the default zero offsets as "0px".
            writer.AddStyleAttribute(HtmlTextWriterStyle.Top, this.Top.ToString());
            writer.AddStyleAttribute(HtmlTextWriterStyle.Left, this.Left.ToString());
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Large maps to ms-cui-ctl-large, and any other size, which in IconSize can only be
        /// Medium, maps to ms-cui-ctl-medium.
        /// </summary>
        private string GetAnchorClass()
        {
            string cssClass = string.Empty;
            if (this.IconSize == IconSize.Large)
            {
                cssClass = "ms-cui-ctl-large";
            }
            else
            {
                cssClass = "ms-cui-ctl-medium";
            }
            return cssClass;
        }

        /// <summary>
        /// This uses the same two-way split as GetAnchorClass to choose the large or the regular
        /// icon container class.
        /// </summary>
        private string GetContainerClass()
        {
            string cssClass = string.Empty;
            if (this.IconSize == IconSize.Large)
            {
                cssClass = "ms-cui-ctl-largeIconContainer";
            }
            else
            {
                cssClass = "ms-cui-ctl-iconContainer";
            }
            return cssClass;
        }

        /// <summary>
        /// Large gives "ms-cui-img-32by32 ms-cui-img-cont-float" and medium gives the 16by16
        /// variant. When Enabled is false, " elrifen-cui-disabled" is appended; that class is
        /// defined by the selection control's injected style block.
        /// </summary>
        private string GetIconClass()
        {
            string cssClass = string.Empty;
            if (this.IconSize == IconSize.Large)
            {
                cssClass = "ms-cui-img-32by32";
            }
            else
            {
                cssClass = "ms-cui-img-16by16";
            }
            cssClass = string.Format("{0} ms-cui-img-cont-float", cssClass);
            if (!Enabled)
            {
                cssClass = string.Format("{0} elrifen-cui-disabled", cssClass);
            }
            return cssClass;
        }
    }
}
