/*
 * Renders a horizontally scrollable strip as a one-row table. The table holds a clipped content
 * cell with the child controls, followed by two 18-pixel image cells whose clicks shift the
 * content's left margin through an embedded client script. Width and Height must be pixel units,
 * the viewport is Width minus the image cells, and the scroll step is ScrollAmount. The script is
 * emitted once per page as a startup script and finds elements by IDs derived from ClientID.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;

namespace ElriFen.SharePoint.WebControls
{
    public class MarqueeControl : WebControl, INamingContainer
    {
        /// <summary>
        /// This is the width of each image cell; ContentWidth subtracts two of them, 36 pixels,
        /// from Width.
        /// </summary>
        private const int IMAGEWIDTHVALUE = 18;

        private const string SCROLLDIRECTION_LEFT = "left";
        private const string SCROLLDIRECTION_RIGHT = "right";

        private const string IMAGEURL_LEFT = "/_layouts/images/tpmax.gif";
        private const string IMAGEURL_RIGHT = "/_layouts/images/tpmin.gif";

        /// <summary>
        /// The script is registered under this key, so several controls on one page emit it only
        /// once.
        /// </summary>
        private const string SCRIPT_KEY = "ElriFen.Common.UI.MarqueeControl.js";
        /// <summary>
        /// Scroll changes the content div's margin-left. 'left' adds scrollAmount and clamps at 0,
        /// so -200 with 120 becomes -80 and -50 becomes 0. 'right' subtracts scrollAmount, or, once
        /// offsetWidth plus scrollAmount reaches scrollWidth, sets the margin to current plus
        /// offsetWidth minus scrollWidth. The margin is parsed by dropping its last two characters,
        /// so the value must be in px. OnLoad shows the images only when the content overflows.
        /// </summary>
        private const string SCRIPT = @"
<script language=""javascript"" type=""text/javascript"">
function JaldaZa_MarqueeControl_Scroll(controlID, direction, scrollAmount)
{
    var marquee = document.getElementById(controlID);
    var newLeft = 0;
    var currentLeft = marquee.style.marginLeft;
    var currentLeftValue = parseInt(currentLeft.substring(0, currentLeft.length - 2));
    if(direction == ""left"")
    {
        if((currentLeftValue + scrollAmount) >= 0)
        {
            newLeft = 0;
        }
        else
        {
            newLeft = currentLeftValue + scrollAmount;
        }
    }
    else if(direction == ""right"")
    {
        if((marquee.parentNode.offsetWidth +  scrollAmount) >= marquee.parentNode.scrollWidth)
        {
            newLeft = currentLeftValue + (marquee.parentNode.offsetWidth - marquee.parentNode.scrollWidth);
        }
        else
        {
            newLeft = currentLeftValue - scrollAmount;
        }
    }
    marquee.style.marginLeft = newLeft.toString() + ""px"";
}
function JaldaZa_MarqueeControl_OnMouseEnter(control, event)
{
    var leftImage = document.getElementById(control.id + ""_LeftImage"");
    var rightImage = document.getElementById(control.id + ""_RightImage"");
    leftImage.style.display = """";
    rightImage.style.display = """";
}
function JaldaZa_MarqueeControl_OnMouseLeave(control, event)
{
    var leftImage = document.getElementById(control.id + ""_LeftImage"");
    var rightImage = document.getElementById(control.id + ""_RightImage"");
    leftImage.style.display = ""none"";
    rightImage.style.display = ""none"";
}
function JaldaZa_MarqueeControl_OnLoad(controlID)
{
    var marquee = document.getElementById(controlID + ""_Content"");
    var leftImage = document.getElementById(controlID + ""_LeftImage"");
    var rightImage = document.getElementById(controlID + ""_RightImage"");
    if(marquee.parentNode.scrollWidth > marquee.parentNode.offsetWidth)
    {
        leftImage.style.display = """";
        rightImage.style.display = """";
    }
    else
    {
        leftImage.style.display = ""none"";
        rightImage.style.display = ""none"";
    }
}
</script>";

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Table; }
        }

        [Category("Behavior"),
        DefaultValue(120)]
        public int ScrollAmount
        {
            get 
            {
                // Falls back to 120 when nothing is stored; a value that is set persists across
                // postbacks in view state.
                object scrollAmount = ViewState["ScrollAmount"];;
                if (scrollAmount == null)
                    return 120;
                return (int)scrollAmount; 
            }
            set { ViewState["ScrollAmount"] = value; }
        }

        public override Unit Width
        {
            get { return base.Width; }
            set 
            {
                // This check runs before the unit type check, so a value under 50 in any unit is
                // rejected.
                if (value.Value < 50)
                    throw new ArgumentException("The width should greater than 50 pixels.","Width");
                if (value.Type == UnitType.Pixel)
                    base.Width = value;
                else
                    throw new ArgumentException("The width must be a pixel value.", "Width"); 
            }
        }

        public override Unit Height
        {
            get { return base.Height; }
            set 
            {
                // Pixel units are required because ContentWidth and the script both do pixel
                // arithmetic.
                if (value.Type == UnitType.Pixel)
                    base.Height = value;
                else
                    throw new ArgumentException("The height must be a pixel value.", "Height");
            }
        }

        private Unit ImageWidth
        {
            get { return new Unit(IMAGEWIDTHVALUE, UnitType.Pixel); }
        }

        private Unit ContentWidth
        {
            // For example, a Width of 300px gives a 264px viewport.
            get { return new Unit(Width.Value - 36, UnitType.Pixel); }
        }

        private string ContentId
        {
            get { return string.Format("{0}_Content", this.ClientID); }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            // Zero padding, spacing and border keep the cells at their computed widths; the onload
            // attribute calls the script's OnLoad with ClientID.
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.AddAttribute("onload", string.Format("JaldaZa_MarqueeControl_OnLoad('{0}');", this.ClientID));
        }

        /// <summary>
        /// Opens the row, a 100%-wide cell, the overflow-hidden viewport sized to ContentWidth and
        /// Height, and the content div the script scrolls. RenderEndTag closes the two divs and the
        /// cell, adds the image cells, then closes the row.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            base.RenderBeginTag(writer);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%"); 
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.ContentWidth.ToString());
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, this.Height.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ContentId);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "0px");
            // An explicit 0px margin gives the script a starting value it can parse; an empty
            // inline style would parse to NaN.
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }

        /// <summary>
        /// Child controls render inside the content div opened by RenderBeginTag.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.ImageWidth.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            // The left image passes 'left', which raises the margin toward 0. The image IDs carry
            // the suffixes the script looks up.
            writer.AddAttribute("onclick", string.Format("JaldaZa_MarqueeControl_Scroll('{0}', '{1}', {2});", ContentId, SCROLLDIRECTION_LEFT, this.ScrollAmount.ToString()));
            writer.AddAttribute(HtmlTextWriterAttribute.Src, IMAGEURL_LEFT);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_LeftImage", this.ClientID));
            writer.RenderBeginTag(HtmlTextWriterTag.Img);

            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.ImageWidth.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            writer.AddAttribute("onclick", string.Format("JaldaZa_MarqueeControl_Scroll('{0}', '{1}', {2});", ContentId, SCROLLDIRECTION_RIGHT, this.ScrollAmount.ToString()));
            writer.AddAttribute(HtmlTextWriterAttribute.Src, IMAGEURL_RIGHT);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_RightImage", this.ClientID));
            writer.RenderBeginTag(HtmlTextWriterTag.Img);

            // Closes the image and its cell, then the row; base.RenderEndTag closes the table.
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            base.RenderEndTag(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registering during pre-render places the functions on the page that the onclick and
            // onload attributes call.
            this.RegisterScript();
        }

        private void RegisterScript()
        {
            Type type = this.GetType();
            if (!this.Page.ClientScript.IsStartupScriptRegistered(type, SCRIPT_KEY))
            {
                this.Page.ClientScript.RegisterStartupScript(type, SCRIPT_KEY, SCRIPT);
            }
        }

        /// <summary>
        /// Lets a page register the same script without relying on an instance's pre-render; the
        /// key check keeps it to one copy per type and key.
        /// </summary>
        public static void RegisterScriptOnPage(Page page)
        {
            Type type = typeof(MarqueeControl);
            if (!page.ClientScript.IsStartupScriptRegistered(type, SCRIPT_KEY))
            {
                page.ClientScript.RegisterStartupScript(type, SCRIPT_KEY, SCRIPT);
            }
        }
    }
}
