using System;
using System.Globalization;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Web.UI.WebControls
{
    /// <summary>
    /// What a ProgressControl shows: how far the work is, from 0 to 100.
    /// </summary>
    public class ProgressInfo
    {
        public int Percent { get; set; }
    }

    /// <summary>
    /// A client's request for the progress; Argument is what its script sent.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(string argument)
        {
            Argument = argument;
        }

        public string Argument { get; private set; }
    }

    public delegate ProgressInfo ProgressEventHandler(object sender, ProgressEventArgs e);

    /// <summary>
    /// A progress bar that asks the server for the progress once a second (a client callback answered
    /// by OnCallback) until it reaches 100, then runs AfterCompleteScript.
    /// </summary>
    public class ProgressControl : WebControl, ICallbackEventHandler
    {
        private const int PollInterval = 1000;
        private string callbackArgument;

        public event ProgressEventHandler OnCallback;

        /// <summary>
        /// Script run in the browser once the progress reaches 100.
        /// </summary>
        public string AfterCompleteScript { get; set; }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            callbackArgument = eventArgument;
        }

        /// <summary>
        /// The progress as JSON ({"Percent":n}), from the OnCallback handler; 0 while nobody handles it.
        /// </summary>
        public string GetCallbackResult()
        {
            ProgressInfo info = null;
            if (OnCallback != null)
            {
                info = OnCallback(this, new ProgressEventArgs(callbackArgument));
            }
            if (info == null)
            {
                info = new ProgressInfo();
            }
            info.Percent = Math.Max(0, Math.Min(100, info.Percent));
            return new JavaScriptSerializer().Serialize(info);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string barId = ClientID + "_bar";
            string textId = ClientID + "_text";
            string poll = ClientID + "_poll";
            string receive = ClientID + "_receive";
            string callback = Page.ClientScript.GetCallbackEventReference(this, "''", receive, "null", true);
            string script = string.Format(CultureInfo.InvariantCulture,
                "function {0}(){{{1};}}" +
                "function {2}(result){{var info=eval('('+result+')');" +
                "document.getElementById('{3}').style.width=info.Percent+'%';" +
                "document.getElementById('{4}').innerHTML=info.Percent+'%';" +
                "if(info.Percent>=100){{{5}}}else{{window.setTimeout({0},{6});}}}}" +
                "window.setTimeout({0},{6});",
                poll, callback, receive, barId, textId, AfterCompleteScript ?? string.Empty, PollInterval);
            Page.ClientScript.RegisterStartupScript(typeof(ProgressControl), ClientID, script, true);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "1px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_bar");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "0%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "16px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#0072c6");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_text");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write("0%");
            writer.RenderEndTag();
        }
    }
}
