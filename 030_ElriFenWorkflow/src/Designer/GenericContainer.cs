using System.Web.UI;

namespace ElriFen.Workflow.Designer
{
    /// <summary>
    /// Generic container control.
    /// </summary>
    public class GenericContainer : Control
    {
        /// <summary>
        /// Gets or Sets the html to contains.
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// Adds a child control.
        /// </summary>
        /// <param name="child">The child control.</param>
        public void AddChildControl(Control child)
        {
            if (child != null)
            {
                Controls.Add(child);
            }
        }

        /// <summary>
        /// Renders the control.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Preset HTML wins: when Html is set, child controls added through AddChildControl are
            // not rendered.
            if (string.IsNullOrEmpty(Html))
            {
                base.Render(writer);
                return;
            }

            // Html is written as is, without encoding.
            writer.Write(Html);
        }
    }
}
