// Stand-in for Microsoft.SharePoint.WebControls.ToolBar, which no registry serves:
// a row of toolbar buttons (Template_Buttons on the left, Template_RightButtons on the right).
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(true)]
    public partial class ToolBar : TemplateBasedControl
    {
        private readonly TemplateContainer buttons = new TemplateContainer();
        private readonly TemplateContainer rightButtons = new TemplateContainer();

        public ToolBar()
        {
            buttons.ID = "Buttons";
            rightButtons.ID = "RightButtons";
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template_Buttons { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template_RightButtons { get; set; }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (Template_Buttons != null)
                Template_Buttons.InstantiateIn(buttons);
            if (Template_RightButtons != null)
                Template_RightButtons.InstantiateIn(rightButtons);
            Controls.Add(buttons);
            Controls.Add(rightButtons);
        }

        /// <summary>
        /// Writes its own table with only the Buttons and RightButtons containers, so controls that
        /// a named template puts in the base TemplateContainer are created but never rendered.
        /// SharePoint's ToolBar renders through its ToolBar rendering template instead.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            EnsureChildControls();
            output.Write("<table class=\"ms-toolbar\" id=\"" + ClientID + "\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\"><tr>");
            RenderButtons(buttons, output);
            output.Write("<td width=\"99%\">&nbsp;</td>");
            RenderButtons(rightButtons, output);
            output.Write("</tr></table>");
        }

        private static void RenderButtons(Control container, HtmlTextWriter output)
        {
            foreach (Control button in container.Controls)
            {
                if (!button.Visible)
                    continue;
                output.Write("<td class=\"ms-toolbar\" nowrap=\"nowrap\">");
                button.RenderControl(output);
                output.Write("</td>");
            }
        }
    }
}
