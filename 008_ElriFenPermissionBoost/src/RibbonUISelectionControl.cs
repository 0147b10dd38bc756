/*
 * Shows a row of ribbon icons whose clicks run a client function, and carries a set of disabled
 * command names between server and browser. Callers pass the candidate icon settings to Initialize
 * and the disabled commands to SetData, and during Load each candidate becomes a child RibbonIcon
 * whose Enabled flag reflects that list. The list makes the round trip as one ";#"-separated
 * string in a hidden input, which LoadPostData reads back and CollectData turns into command/false
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.PermissionBoost;

namespace ElriFen.PermissionBoost
{
    public class RibbonUISelectionControl : WebControl, IPostBackDataHandler, INamingContainer
    {
        /// <summary>
        /// Joined form of the disabled commands, for example "A;#B". It becomes the hidden input's
        /// value and is the string that CollectData parses.
        /// </summary>
        private string strDiabeldCommands = string.Empty;
        private List<RibbonIcon> icons = new List<RibbonIcon>();
        private List<RibbonIconData> candidateDatas = new List<RibbonIconData>();
        private List<string> disabledCommands = new List<string>();

        internal List<RibbonIconData> CandidateDatas
        {
            get { return candidateDatas; }
            set { candidateDatas = value; }
        }

        public List<string> DisabledCommands
        {
            get { return disabledCommands; }
            set { disabledCommands = value; }
        }

        #region IPostBackDataHandler Members

        /// <summary>
        /// Reads the field named UniqueID + "$enabled", which matches the hidden input's name in
        /// RenderChildren. When the field is absent, the previous string is kept. Returning false
        /// means the page never calls RaisePostDataChangedEvent.
        /// </summary>
        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string name = string.Format("{0}$enabled", this.UniqueID);
            if (postCollection[name] != null)
            {
                strDiabeldCommands = postCollection[name];
            }
            disabledCommands = ConvertStringToList(this.strDiabeldCommands, new string[] { Separator });
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        #endregion

        /// <summary>
        /// Keeps the list and its joined string in step, so ["A","B"] becomes "A;#B". The list must
        /// not be null, because ToArray is called on it.
        /// </summary>
        public void SetData(List<string> disabledCommands)
        {
            this.disabledCommands = disabledCommands;
            this.strDiabeldCommands = string.Join(RibbonUISelectionControl.Separator, this.disabledCommands.ToArray());
        }


        public void Initialize(List<RibbonIconData> candidateRibbonIconDatas)
        {
            this.candidateDatas = candidateRibbonIconDatas;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            RegisterCUIDisableClass();
        }

        /// <summary>
        /// Icons are rebuilt on every request from CandidateDatas, and Enabled is false when the
        /// icon's Command is in DisabledCommands. SetData therefore has to run before Load for that
        /// state to show.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RibbonIcon icon = null;
            foreach (RibbonIconData data in CandidateDatas)
            {
                icon = data.CreateIcon();
                if (icon != null)
                {
                    icon.Enabled = !this.DisabledCommands.Contains(data.Command);
                    this.AddIcon(icon);
                }
            }
            // Registering during Load makes the page call LoadPostData on postback, even though no
            // posted field is named with this control's own UniqueID.
            this.Page.RegisterRequiresPostBack(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Click scripts are assigned here, once the icons sit in the control tree and their
            // ClientIDs are final. Each script passes the hidden input's id and the icon's id.
            foreach (RibbonIcon icon in this.icons)
            {
                icon.ClientClick = string.Format("ElriFen_PermissionBoost_RibbonIconClick('{0}', '{1}');",
                    string.Format("{0}_enabled", this.ClientID), icon.ClientID);
            }
            RegisterJavascript();
        }

        /// <summary>
        /// Renders a div that holds a borderless one-row table with one cell per icon, in list
        /// order, followed by two hidden inputs.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            foreach (RibbonIcon icon in this.icons)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                icon.RenderControl(writer);
                writer.RenderEndTag();
            }

            writer.RenderEndTag();
            writer.RenderEndTag();


            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_enabled", this.ClientID));
            writer.AddAttribute(HtmlTextWriterAttribute.Name, string.Format("{0}$enabled", this.UniqueID));
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, this.strDiabeldCommands);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();


            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_candidate", this.ClientID));
            writer.AddAttribute(HtmlTextWriterAttribute.Name, string.Format("{0}$candidate", this.UniqueID));
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Join("#;", DisabledCommands.ToArray()));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.RenderEndTag();
        }

        #region Methods
        private void AddIcon(RibbonIcon icon)
        {
            if (icon != null)
            {
                this.Controls.Add(icon);
                this.icons.Add(icon);
            }
        }

        /// <summary>
        /// The style block is added to Page.Header, so the page needs a server-side head element.
        /// The class greys out and fades icons whose Enabled is false.
        /// </summary>
        private void RegisterCUIDisableClass()
        {
            Literal literal = new Literal();
            literal.Text = @"<style type=""text/css""> 
.elrifen-cui-disabled
{
    filter:gray(enabled=true) alpha(opacity=50);
-ms-filter:""gray(enabled=true) alpha(opacity=50)"";
background-color:#fff !important;
opacity:0.3;
}
</style>";
            this.Page.Header.Controls.Add(literal);
        }

        private static readonly string RibbonUISelectionControlJS = "RibbonUISelectionControl.js";
        /// <summary>
        /// ConvertStringToList drops empty pieces, so ";#A;#;#B" yields ["A","B"].
        /// </summary>
        private static readonly string Separator = ";#";
        private void RegisterJavascript()
        {
            ProjectGlobal.RegisterJavascriptFile(this.Page, this.GetType(), RibbonUISelectionControlJS);
            this.Page.ClientScript.RegisterStartupScript(
            this.GetType(), this.ID + "_Client_RibbonButtonCollectionControl", BuilderControlClientObject());
        }

        internal void CollectData(Util.Xml.SerializableDictionary<string, bool> commandStates)
        {
            // Parses the current string rather than the DisabledCommands list, then refills
            // commandStates so that each disabled command maps to false and enabled commands get
            // no entry.
            List<string> disabledCommands = ConvertStringToList(this.strDiabeldCommands, new string[] { Separator });
            commandStates.Clear();

            foreach (string command in disabledCommands)
            {
                commandStates.Add(command, false);
            }
        }

        private static List<string> ConvertStringToList(string value, string[] separator)
        {
            List<string> strings = new List<string>();
            string[] values = value.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length > 0)
            {
                strings = new List<string>(values);
            }
            return strings;
        }

        /// <summary>
        /// Emits a script that declares o_&lt;ClientID&gt; with controls and ctl. For icons a and b
        /// the loop builds "'a','b',", the trailing comma is cut and the result is
        /// controls=['a','b']. With no icons the result is controls=[].
        /// </summary>
        private string BuilderControlClientObject()
        {
            StringBuilder json = new StringBuilder();
            json.Append("<script type='text/javascript'>");

            json.Append("  var o_");
            json.Append(this.ClientID);
            json.Append("=new Object();");

            json.Append(" o_");
            json.Append(this.ClientID);
            json.Append(".controls=[");
            string value = string.Empty;
            foreach (RibbonIcon icon in this.icons)
            {
                value += "'" + icon.ClientID + "',";
            }
            if (value.IndexOf(",") >= 0)
            {
                value = value.Substring(0, value.Length - 1);
            }
            json.Append(value);
            json.Append("];");

            json.Append(" o_");
            json.Append(this.ClientID);
            json.Append(".ctl='");
            json.Append(string.Format("{0}_enabled", this.ClientID));
            json.Append("';");

            json.Append("\r\n</script>");
            return json.ToString();
        }

        #endregion
    }
}
