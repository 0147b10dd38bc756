/*
 * Renders a clickable span styled as a button from three embedded background images: a fixed-width
 * head, a repeating middle that holds the Text, and a fixed-width tail. Client script swaps in the
 * hover variants. RenderBeginTag and RenderEndTag wrap the content in these inner spans, so the
 * two must stay paired. OnPreRender registers the script include once per page and one init call
 * per ClientOperator, passing all six image URLs as an object literal. GenerateImageContainer
 * reuses the whole layout and overrides only the sizes, images and client object name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.License.Management
{
    public class ImageContainer : WebControl
    {
        static readonly string headImg = "ElriFen.License.Images.button_head.png";
        static readonly string repeatImg = "ElriFen.License.Images.button_repeat.png";
        static readonly string tailImg = "ElriFen.License.Images.button_tail.png";
        static readonly string headImgHover = "ElriFen.License.Images.button_head_hover.png";
        static readonly string repeatImgHover = "ElriFen.License.Images.button_repeat_hover.png";
        static readonly string tailImgHover = "ElriFen.License.Images.button_tail_hover.png";

        static readonly string js = "ElriFen.License.JS.ImageContainer.js";
        static readonly string jsFileKey = "ElriFen.License.JS";
        /// <summary>
        /// Height of every segment in pixels; the middle segment's line-height is this minus 2, so
        /// 18 gives 16px.
        /// </summary>
        protected virtual int ImageHeight
        {
            get { return 18; }
        }
        /// <summary>
        /// Width in pixels of the head segment, just as TailRound is the width of the tail.
        /// </summary>
        protected virtual int HeadRound
        {
            get { return 4; }
        }
        protected virtual int TailRound
        {
            get { return 4; }
        }
        protected virtual string HeadImg
        {
            get { return GetEmbededReourseRef(headImg); }
        }
        protected virtual string RepeatImg
        {
            get { return GetEmbededReourseRef(repeatImg); }
        }
        protected virtual string TailImg
        {
            get { return GetEmbededReourseRef(tailImg); }
        }
        protected virtual string HeadImgHover
        {
            get { return GetEmbededReourseRef(headImgHover); }
        }
        protected virtual string RepeatImgHover
        {
            get { return GetEmbededReourseRef(repeatImgHover); }
        }
        protected virtual string TailImgHover
        {
            get { return GetEmbededReourseRef(tailImgHover); }
        }
        protected virtual string JsFileKey
        {
            get { return jsFileKey; }
        }
        protected virtual string JsFile
        {
            get { return GetEmbededReourseRef(js); }
        }
        /// <summary>
        /// Name of the client object whose init, doMouseOver and doMouseOut are called; it also
        /// keeps the init script key distinct for each subclass.
        /// </summary>
        protected virtual string ClientOperator
        {
            get { return "SPB.ImageContainer"; }
        }

        public string Text
        {
            get
            {
                // Kept in ViewState so the caption survives postbacks; an unset value reads as
                // empty.
                if (ViewState["Text"] != null)
                {
                    return ViewState["Text"].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["Text"] = value;
            }
        }
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Opens the outer span. What follows writes the empty head span and then opens the
            // middle span, which stays open for RenderContents and is closed in RenderEndTag.
            base.RenderBeginTag(writer);

            // Attributes queued by RenderBeginStyle are taken by the next RenderBeginTag, which
            // produces the empty head span.
            RenderBeginStyle(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();

            // The middle span's styles are queued here and applied when it is opened just below.
            RenderRepeatXBackImg(writer);

            writer.RenderBeginTag(HtmlTextWriterTag.Span);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Child controls are written first, followed by the Text.
            base.RenderContents(writer);
            if (!string.IsNullOrEmpty(Text))
            {
                writer.Write(Text);
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Closes the middle span opened in RenderBeginTag before writing the tail span and
            // closing the outer span.
            writer.RenderEndTag();

            RenderEndStyle(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();
            base.RenderEndTag(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            RegisterJsFile();
            RegisterInitJs();
            base.OnPreRender(e);
        }

        private void RegisterJsFile()
        {
            // The include is keyed by JsFileKey, which the base class and subclass share, so the
            // script file is added once per page.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(JsFileKey))
            {
                Page.ClientScript.RegisterClientScriptInclude(JsFileKey, JsFile);
            }
        }

        private void RegisterInitJs()
        {
            // The key joins the file key and ClientOperator, for example
            // "ElriFen.License.JS_SPB.ImageContainer_Init", so each container class gets one init
            // call per page however many instances exist.
            string key = string.Format("{0}_{1}_Init", JsFileKey, ClientOperator);
            // Doubled braces are literal braces in string.Format; the result is a JavaScript
            // object literal holding the six resource URLs.
            string json = string.Format("{{head: '{0}', repeat: '{1}', tail: '{2}', headHover: '{3}', repeatHover: '{4}', tailHover: '{5}'}}", HeadImg, RepeatImg, TailImg, HeadImgHover, RepeatImgHover, TailImgHover);

            if (!Page.ClientScript.IsStartupScriptRegistered(key))
            {
                Page.ClientScript.RegisterStartupScript(Page.GetType(), key, string.Format("{0}.init({1});", ClientOperator, json), true);
            }
        }

        private void RenderStyle(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline-block");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, string.Format("{0}px",ImageHeight));
            writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
            writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "center");
            // Handlers sit on each inner span and pass its parent, the outer span, so hovering
            // over any segment affects the whole button.
            writer.AddAttribute("onmouseover", string.Format("{0}.doMouseOver(this.parentNode);", ClientOperator));
            writer.AddAttribute("onmouseout", string.Format("{0}.doMouseOut(this.parentNode);", ClientOperator));
        }

        private void RenderBeginStyle(HtmlTextWriter writer)
        {
            RenderStyle(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, string.Format("{0}px", HeadRound));
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundImage, HeadImg);
        }

        private void RenderEndStyle(HtmlTextWriter writer)
        {
            RenderStyle(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, string.Format("{0}px", TailRound));
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundImage, TailImg);
        }

        private void RenderRepeatXBackImg(HtmlTextWriter writer)
        {
            RenderStyle(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundImage, RepeatImg);
            writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "8px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingRight, "8px");
            // When a Width is set on the control, the middle segment stretches to 100% of the
            // outer span.
            if (Width != Unit.Empty)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            }
            writer.AddStyleAttribute("line-height", string.Format("{0}px", ImageHeight-2));
            writer.AddStyleAttribute("background-repeat", "epeat-x");
        }

        /// <summary>
        /// Resolves against GetType(), the runtime type, so subclass instances look up resources
        /// through their own type.
        /// </summary>
        protected string GetEmbededReourseRef(string resourceName)
        {
            return Page.ClientScript.GetWebResourceUrl(GetType(), resourceName);
        }
    }

    public class GenerateImageContainer : ImageContainer
    {
        static readonly string headImg = "ElriFen.License.Images.generate_head.png";
        static readonly string repeatImg = "ElriFen.License.Images.generate_repeat.png";
        static readonly string tailImg = "ElriFen.License.Images.generate_tail.png";
        static readonly string headImgHover = "ElriFen.License.Images.generate_head_hover.png";
        static readonly string repeatImgHover = "ElriFen.License.Images.generate_repeat_hover.png";
        static readonly string tailImgHover = "ElriFen.License.Images.generate_tail_hover.png";

        /// <summary>
        /// Larger segments than the base: head 24px, tail 13px, height 25px, which gives a middle
        /// line-height of 23px.
        /// </summary>
        protected override int HeadRound
        {
            get
            {
                return 24;
            }
        }
        protected override int TailRound
        {
            get
            {
                return 13;
            }
        }
        protected override int ImageHeight
        {
            get { return 25; }
        }
        protected override string HeadImg
        {
            get { return GetEmbededReourseRef(headImg); }
        }
        protected override string RepeatImg
        {
            get { return GetEmbededReourseRef(repeatImg); }
        }
        protected override string TailImg
        {
            get { return GetEmbededReourseRef(tailImg); }
        }
        protected override string HeadImgHover
        {
            get { return GetEmbededReourseRef(headImgHover); }
        }
        protected override string RepeatImgHover
        {
            get { return GetEmbededReourseRef(repeatImgHover); }
        }
        protected override string TailImgHover
        {
            get { return GetEmbededReourseRef(tailImgHover); }
        }

        /// <summary>
        /// A separate client object name, so this class registers its own init call under its own
        /// key next to the base class's.
        /// </summary>
        protected override string ClientOperator
        {
            get
            {
                return "SPB.GenerateImageContainer";
            }
        }
    }
}
