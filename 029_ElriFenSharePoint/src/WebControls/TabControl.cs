/*
 * Renders a tab strip whose pages are TabPage child controls: a row of header links, then each
 * page wrapped in its own panel div. Tabs switch in the browser through the script in SCRIPT,
 * which swaps CSS classes and display styles and writes the new index into a hidden input. On
 * postback, OnLoad reads that input back into SelectedTabIndex in ViewState. With EnableCallBack
 * set, a header click also starts a client callback: RaiseCallbackEvent stores the index and
 * GetCallbackResult renders that page into the panel. Element ids are built from ClientID plus
 * fixed suffixes that the server and the script share.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// TabBuilder maps nested TabPage tags to TabPage, and AddParsedSubObject keeps only TabPage
    /// objects, so each child's position in Controls is its tab index.
    /// </summary>
    [ParseChildren(typeof(TabPage))]
    [Designer(typeof(ContainerControlDesigner))]
    [ControlBuilder(typeof(TabBuilder))]
    [ToolboxData(@"<{0}:TabControl runat=""server"" EnableCallBack=""false"" SelectedTabIndex=""0"" TabBorderWidth=""6px""></{0}:TabControl>")]
    public class TabControl : WebControl, INamingContainer, ICallbackEventHandler
    {
        /// <summary>
        /// Key under which the script is registered. RegisterScript and RegisterScriptOnPage both
        /// check it first, so a page gets the block once per registering type.
        /// </summary>
        public const string SCRIPT_KEY = "ElriFen.Common.UI.TabControl.js";

        /// <summary>
        /// The markup carries its own script tags, which fits the three-argument
        /// RegisterStartupScript, since it adds none. HeaderOnClick stores the index in the hidden
        /// input and updates the container's Selected* attributes. For each index below tabCount,
        /// it applies the selected or plain class strings and shows or hides the panel; these class
        /// strings must match the ones RenderContents writes. HeaderOnUnHover removes each hover
        /// class through RemoveClass, which cuts only the first matching substring. OnResult
        /// replaces the inner HTML of the element whose id is passed as context.
        /// </summary>
        public const string SCRIPT = @"
<script language=""javascript"" type=""text/javascript"">
function JaldaZa_TabControl_HeaderOnClick(tabControlID, selectedIndex, tabCount)
{
    var tabControl = document.getElementById(tabControlID);
    document.getElementById(tabControlID + ""_SelectedTabIndex"").value = selectedIndex;
    tabControl.setAttribute(""SelectedIndex"", selectedIndex);
    tabControl.setAttribute(""SelectedHeaderID"", tabControlID + ""_Header_"" + selectedIndex);
    tabControl.setAttribute(""SelectedPanelID"", tabControlID + ""_Panel_"" + selectedIndex);
    for(var i = 0; i < tabCount; i++)
    {
        var header = document.getElementById(tabControlID + ""_Header_"" + i.toString());
        var headerLink = document.getElementById(tabControlID + ""_Header_Link_"" + i.toString());
        var tab = document.getElementById(tabControlID + ""_Panel_"" + i.toString());
        var headerContainer = document.getElementById(tabControlID + ""_Headers_Container"");
        var panelContainer = document.getElementById(tabControlID + ""_Panels_Container"");
        if(i == selectedIndex)
        {
            header.className = ""ms-profilevalue ms-topnav zz1_TopNavigationMenu_4 ms-topnavselected zz1_TopNavigationMenu_10"";
            headerLink.className = ""zz1_TopNavigationMenu_1 ms-topnav zz1_TopNavigationMenu_3 ms-topnavselected zz1_TopNavigationMenu_9"";
            tab.style.display = """";
            headerLink.blur();
        }
        else
        {
            header.className = ""ms-profilevalue ms-topnav zz1_TopNavigationMenu_4"";
            headerLink.className = ""zz1_TopNavigationMenu_1 ms-topnav zz1_TopNavigationMenu_3"";
            tab.style.display = ""none"";
        }
    }
}
function JaldaZa_TabControl_HeaderOnHover(header)
{
    header.className += "" zz1_TopNavigationMenu_14 ms-topNavHover"";
}
function JaldaZa_TabControl_HeaderOnUnHover(header)
{
    JaldaZa_TabControl_RemoveClass(header, ""zz1_TopNavigationMenu_14"");
    JaldaZa_TabControl_RemoveClass(header, ""ms-topNavHover"");
}
function JaldaZa_TabControl_RemoveClass(node, className)
{
    var nodeClass = node.className;
    if(nodeClass.indexOf(className) != -1)
    {
        var part1 = nodeClass.substring(0, nodeClass.indexOf(className));
        var part2 = nodeClass.substring(nodeClass.indexOf(className) + className.length);
        node.className = part1 + part2;
    }
}
function JaldaZa_TabControl_OnResult(result,controlID)
{
    var tab = document.getElementById(controlID);
    tab.innerHTML = result;
}
</script>";

        /// <summary>
        /// Kept in ViewState with 0 as the default and no range check. A value outside 0 to
        /// Controls.Count - 1 marks no header selected and hides every panel in RenderContents, and
        /// makes the Controls indexer in GetCallbackResult throw.
        /// </summary>
        [DefaultValue(0)]
        [Category("Behavior")]
        public int SelectedTabIndex
        {
            get
            {
                object _SelectedTabIndex = ViewState["SelectedTabIndex"];
                if (_SelectedTabIndex == null)
                {
                    return 0;
                }
                return (int)_SelectedTabIndex;
            }
            set
            {
                ViewState["SelectedTabIndex"] = value;
            }
        }

        /// <summary>
        /// When true, RenderContents appends a callback reference to each header's onclick;
        /// defaults to false when unset.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        public virtual bool EnableCallBack
        {
            get
            {
                object _EnableCallBack = ViewState["EnableCallBack"];
                if (_EnableCallBack == null)
                {
                    return false;
                }
                return (bool)_EnableCallBack;
            }
            set
            {
                ViewState["EnableCallBack"] = value;
            }
        }

        /// <summary>
        /// Sets the width of the side spacer and frame cells and the height of the top and bottom
        /// frame rows. Falls back to 1 pixel, matching DefaultValue, while ToolboxData sets 6px on
        /// new markup.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("1px")]
        public Unit TabBorderWidth
        {
            get
            {
                object _TabBorderWidth = ViewState["TabBorderWidth"];
                if (_TabBorderWidth == null)
                {
                    return new Unit(1.0, UnitType.Pixel);
                }
                return (Unit)_TabBorderWidth;
            }
            set
            {
                ViewState["TabBorderWidth"] = value;
            }
        }

        /// <summary>
        /// The outer element is a div carrying the id, name and Selected* attributes from
        /// AddAttributesToRender.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        private string MarqueeId
        {
            get { return string.Format("{0}_Marquee", ClientID); }
        }

        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent, so SelectedTabIndex already holds the
        /// clicked index. The TabPage at that index is rendered to a string, giving its own div and
        /// children but not the _Panel_ wrapper, which stays in place on the client.
        /// </summary>
        public string GetCallbackResult()
        {
            TabPage tabPage = Controls[SelectedTabIndex] as TabPage;
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            System.IO.StringWriter writerStringWriter = new System.IO.StringWriter(output);
            HtmlTextWriter writer = new HtmlTextWriter(writerStringWriter);
            tabPage.RenderControl(writer);
            return output.ToString();
        }

        /// <summary>
        /// The argument is the index text passed to GetCallbackEventReference in RenderContents;
        /// int.Parse throws on anything non-numeric.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            SelectedTabIndex = int.Parse(eventArgument);
        }

        /// <summary>
        /// Literal text and any non-TabPage object between the tags are dropped, so Controls holds
        /// only pages and the header and panel indices line up.
        /// </summary>
        protected override void AddParsedSubObject(Object obj)
        {
            if (obj is TabPage)
            {
                base.AddParsedSubObject(obj);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page.IsPostBack)
            {
                // Reads the hidden input that RenderEndTag writes, named
                // UniqueID$SelectedTabIndex, so a tab picked in the browser survives the postback.
                // An empty or missing value leaves the ViewState index unchanged.
                string _SelectedTabIndex = Context.Request.Form[string.Format("{0}$SelectedTabIndex", UniqueID)];
                if (!string.IsNullOrEmpty(_SelectedTabIndex))
                {
                    SelectedTabIndex = int.Parse(_SelectedTabIndex);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registering before rendering emits the startup script with the page, once per
            // control type however many instances it holds.
            RegisterScript();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            // These start at the server's selection and are rewritten by HeaderOnClick. For
            // ClientID Tabs1 and index 2, the header id is Tabs1_Header_2 and the panel id is
            // Tabs1_Panel_2.
            writer.AddAttribute("SelectedIndex", SelectedTabIndex.ToString());
            writer.AddAttribute("SelectedHeaderID", string.Format("{0}_Header_{1}", ClientID, SelectedTabIndex.ToString()));
            writer.AddAttribute("SelectedPanelID", string.Format("{0}_Panel_{1}", ClientID, SelectedTabIndex.ToString()));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            //Table-Start
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            // AddAttribute and AddStyleAttribute calls are buffered and applied to the next
            // RenderBeginTag, so each group must come directly before its tag. The outer table has
            // four rows: the headers between two spacer cells, a frame row, the panels, and a
            // bottom frame row.
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            //Render Headers //TR-Start
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, TabBorderWidth.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // The header table is written between a MarqueeControl's begin and end tags, 20px high
            // and as wide as this control; its id uses the same ClientID_Marquee form as
            // MarqueeId.
            MarqueeControl marquee = new MarqueeControl();
            marquee.ID = string.Format("{0}_Marquee", ClientID);
            marquee.Height = new Unit(20.0, UnitType.Pixel);
            marquee.Width = this.Width;
            marquee.ScrollAmount = 120;
            marquee.RenderBeginTag(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-topNavContainer zz1_TopNavigationMenu_5 zz1_TopNavigationMenu_2");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_Headers_Container", ClientID));
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            // One header cell is written per child. The index is both the position in Controls and
            // the suffix of the ids the script looks up, and Controls.Count becomes its tabCount.
            for (int index = 0; index < this.Controls.Count; index++)
            {
                TabPage tabPage = Controls[index] as TabPage;
                if (index == SelectedTabIndex)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-profilevalue ms-topnav zz1_TopNavigationMenu_4 ms-topnavselected zz1_TopNavigationMenu_10");
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-profilevalue ms-topnav zz1_TopNavigationMenu_4");
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_Header_{1}", ClientID, index.ToString()));
                writer.AddAttribute("onmouseover", "JaldaZa_TabControl_HeaderOnHover(this)");
                writer.AddAttribute("onmouseout", "JaldaZa_TabControl_HeaderOnUnHover(this)");

                // A page with Display false keeps its index and header cell, but the cell is
                // hidden, so later tabs keep their numbers.
                if (!tabPage.Display)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, @"none");
                }

                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "1px 1px 1px 1px");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                if (index == SelectedTabIndex)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "zz1_TopNavigationMenu_1 ms-topnav zz1_TopNavigationMenu_3 ms-topnavselected zz1_TopNavigationMenu_9");
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "zz1_TopNavigationMenu_1 ms-topnav zz1_TopNavigationMenu_3");
                }
                writer.AddAttribute("onmouseover", "JaldaZa_TabControl_HeaderOnHover(this)");
                writer.AddAttribute("onmouseout", "JaldaZa_TabControl_HeaderOnUnHover(this)");
                // For ClientID Tabs1, index 1 and three pages, this yields
                // JaldaZa_TabControl_HeaderOnClick("Tabs1", 1, 3);
                string _OnClick = string.Format("JaldaZa_TabControl_HeaderOnClick(\"{0}\", {1}, {2});",
                    this.ClientID,
                    index.ToString(),
                    this.Controls.Count.ToString());
                if (EnableCallBack)
                {
                    string _TabPanelId = string.Format("{0}_Panel_{1}", ClientID, index.ToString());
                    // The callback call follows the client-side switch. Its context is the quoted
                    // panel id, which OnResult receives as controlID and fills with the rendered
                    // page. The final true makes the callback asynchronous.
                    _OnClick = string.Format(
                    "{0}{1};",
                    _OnClick,
                    Page.ClientScript.GetCallbackEventReference(this, index.ToString(), "JaldaZa_TabControl_OnResult", "'" + _TabPanelId + "'", true));

                }
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, _OnClick);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_Header_Link_{1}", ClientID, index.ToString()));
                // The javascript: href keeps the link from navigating, so a click only runs the
                // onclick script.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:");
                writer.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "none");
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Margin, "0px 0px 0px 0px");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(tabPage.Title);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            // Closes, in this order, the header row, the header table, the marquee and the cell
            // holding it.
            writer.RenderEndTag();
            writer.RenderEndTag();
            marquee.RenderEndTag(writer);
            writer.RenderEndTag();
            // Right spacer cell, mirroring the left one.
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, TabBorderWidth.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            // The left and right cells span two rows and stand beside the panel row as side
            // frames; the middle cell is the top frame line.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, TabBorderWidth.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Rowspan, "2");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-pagetitleareaframe");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, TabBorderWidth.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-pagetitleareaframe");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, TabBorderWidth.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Rowspan, "2");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-pagetitleareaframe");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();

            writer.RenderEndTag();//TR-End
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            // This cell's id is the _Panels_Container the script looks up.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_Panels_Container", ClientID));
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            #region Panels
            for (int index = 0; index < this.Controls.Count; index++)
            {
                TabPage tabPage = this.Controls[index] as TabPage;
                writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_Panel_{1}", ClientID, index.ToString()));
                // Every page is rendered, hidden ones included, so switching in the browser needs
                // no server request. A panel shows only when it is selected and its page has
                // Display true.
                if ((index != SelectedTabIndex) || (!tabPage.Display))
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                // The TabPage renders its own div inside the wrapper, with HeaderID and PanelID
                // attributes that point back at this wrapper and its header.
                this.Controls[index].RenderControl(writer);
                writer.RenderEndTag();
            }
            #endregion

            writer.RenderEndTag();
            writer.RenderEndTag();//TR-End
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, TabBorderWidth.ToString());
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px 0px 0px 0px");
            // The bottom frame row spans all three columns, and its background is shifted 20px up.
            writer.AddStyleAttribute("background-position", "0px -20px");
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "3");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-pagetitleareaframe");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();
            writer.RenderEndTag();//TR-End
            writer.RenderEndTag();//Table-End

        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            // The hidden input is written after the closing div, outside the control.
            // HeaderOnClick writes to it by its id, and OnLoad reads it by its name.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_SelectedTabIndex", ClientID));
            writer.AddAttribute(HtmlTextWriterAttribute.Name, string.Format("{0}$SelectedTabIndex", UniqueID));
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedTabIndex.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        private void RegisterScript()
        {
            // Keyed by the runtime type, so a derived control registers apart from
            // RegisterScriptOnPage, which keys on TabControl.
            Type type = this.GetType();
            if (!Page.ClientScript.IsStartupScriptRegistered(type, SCRIPT_KEY))
            {
                Page.ClientScript.RegisterStartupScript(type, SCRIPT_KEY, SCRIPT);
            }
        }

        /// <summary>
        /// Lets a page register the same script without going through a TabControl instance.
        /// </summary>
        public static void RegisterScriptOnPage(Page page)
        {
            Type _Type = typeof(TabControl);
            if (!page.ClientScript.IsStartupScriptRegistered(_Type, TabControl.SCRIPT_KEY))
            {
                page.ClientScript.RegisterStartupScript(_Type, TabControl.SCRIPT_KEY, TabControl.SCRIPT);
            }
        }
    }

    /// <summary>
    /// ParseChildren(false) turns nested markup into child controls of the page, rendered inside
    /// its div.
    /// </summary>
    [ParseChildren(false)]
    [ToolboxData(@"<{0}:TabPage runat=""server"" Title=""New Tab""></{0}:TabPage>")]
    public class TabPage : WebControl, INamingContainer
    {
        public string Title
        {
            get
            {
                object _Title = ViewState["Title"];
                if (_Title == null)
                {
                    return string.Empty;
                }
                return _Title as string;
            }
            set
            {
                ViewState["Title"] = value;
            }
        }

        /// <summary>
        /// Defaults to true when unset. False hides the header cell and keeps the panel hidden even
        /// when selected.
        /// </summary>
        public bool Display
        {
            get
            {
                object _Display = ViewState["Display"];
                if (_Display == null)
                {
                    return true;
                }
                return (bool)_Display;
            }
            set
            {
                ViewState["Display"] = value;
            }
        }
        /// <summary>
        /// Position among the parent's children, which is the tab index used in ids. The page must
        /// sit directly inside a TabControl, because Parent is null otherwise.
        /// </summary>
        public int Index
        {
            get { return Parent.Controls.IndexOf(this); }
        }

        /// <summary>
        /// Hides Control.Parent and returns null when the direct parent is not a TabControl.
        /// </summary>
        public new TabControl Parent
        {
            get { return base.Parent as TabControl; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // Uses the parent's ClientID and this page's index, so the ids match those
            // RenderContents gives the header cell and the panel wrapper.
            writer.AddAttribute("HeaderID", string.Format("{0}_Header_{1}", Parent.ClientID, Index.ToString()));
            writer.AddAttribute("PanelID", string.Format("{0}_Panel_{1}", Parent.ClientID, Index.ToString()));
        }

    }


    internal class TabBuilder : ControlBuilder
    {
        /// <summary>
        /// Whitespace between tags is not turned into literal controls.
        /// </summary>
        public override bool AllowWhitespaceLiterals()
        {
            return false;
        }

        public override Type GetChildControlType(string tagName, System.Collections.IDictionary attribs)
        {
            // Compares the tag name without regard to case; this builder returns null for any
            // other tag.
            if ((string.Compare(tagName, "TabPage", true) == 0))
            {
                return typeof(TabPage);
            }
            return null;
        }
    }

}
