// Stand-in for Microsoft.SharePoint.WebControls.EntityEditorWithPicker, which no registry serves:
// an entity editor with a "check names" button that posts the form back, which resolves the typed entries.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class EntityEditorWithPicker : EntityEditor
    {
        // Whether the button goes below the box rather than beside it.
        public bool PlaceButtonsUnderEntityEditor { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write(PlaceButtonsUnderEntityEditor ? "<br/>" : " ");
            writer.Write("<input type=\"submit\" class=\"ms-ButtonHeightWidth\" name=\"" + UniqueID + "$checkNames\" value=\"Check Names\"");
            if (!Enabled)
                writer.Write(" disabled=\"disabled\"");
            writer.Write(" />");
        }
    }
}
