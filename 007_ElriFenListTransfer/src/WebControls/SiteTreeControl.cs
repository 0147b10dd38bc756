/*
 * Server control that writes the static markup for a drop-down site picker: a bordered one-row
 * table holding a selected-image box, a text box with the default prompt and a drop-down arrow
 * image, followed by a hidden, absolutely positioned holder for the tree. Each inner element gets
 * an id made from the control's ClientID plus a fixed suffix, so client script can find it; the
 * control itself handles no server-side events or state.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer.WebControls
{
    public class SiteTreeControl : WebControl, INamingContainer 
    {
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Building the children during Init means they exist early in the page life cycle
            // instead of waiting for a later call.
            base.EnsureChildControls(); //builds the child controls; auto calls the CreateChildControls() method
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // Relative positioning makes this outer div the anchor for the absolutely positioned
            // tree holder, so the drop-down opens right under the picker.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
            // The tree holder's 100% width also resolves against these 300px.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "300px"); //to determine the width of the child controls
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            LiteralControl tableStart = new LiteralControl();
            tableStart.Text = "<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"border: 1px solid #D3D6D9;padding: 1px;background-color:White;\" width=\"100%\"><tr><td>";
            this.Controls.Add(tableStart);

            LiteralControl selectedImage = new LiteralControl();
            selectedImage.Text = "<div id=\"" + this.ClientID + "_SelectedImage\" style=\"width:19px; height:16px;background:url() no-repeat top left;background-color:White;\"></div>";
            this.Controls.Add(selectedImage);

            LiteralControl textCellStart = new LiteralControl();
            textCellStart.Text = "</td><td style=\"width:100%\">";
            this.Controls.Add(textCellStart);

            LiteralControl selectTargetText = new LiteralControl();
            // The text is sized to sit beside the two small icon cells inside the 300px outer div;
            // hidden horizontal overflow with nowrap cuts off long site names instead of wrapping
            // them.
            selectTargetText.Text = "<div id=\"" + this.ClientID + "_SelectTargetText\" style=\"margin-top:1px;width:262px;height:16px;background-color:White;overflow-x: hidden;white-space: nowrap;cursor: default;\">" + DefaultText + "</div>";
            this.Controls.Add(selectTargetText);

            LiteralControl imageCellStart = new LiteralControl();
            imageCellStart.Text = "</td><td>";
            this.Controls.Add(imageCellStart);

            LiteralControl dropDownImage = new LiteralControl();
            dropDownImage.Text = "<div id=\"" + this.ClientID + "_DDLImage\" style=\"width:16px; height:16px; background:url(/_layouts/15/images/ElriFen.ListTransfer/dropdownclick.jpg) no-repeat top left;\"></div>";
            this.Controls.Add(dropDownImage);

            LiteralControl tableEnd = new LiteralControl();
            tableEnd.Text = "</td></tr></table>";
            this.Controls.Add(tableEnd);

            LiteralControl treeHolder = new LiteralControl();
            // Starts hidden; the fixed 300px height with overflow auto scrolls a long tree, and
            // z-index 100 lays it over the content below.
            treeHolder.Text = "<div id=\"" + this.ClientID + "_TreeHolder\" style=\"display:none; width:100%; height:300px; overflow:auto; border:1px solid #ccc; z-index:100; position:absolute;background-color:White;\"></div>";
            this.Controls.Add(treeHolder);
        }

        /// <summary>
        /// The prompt shown before a site is chosen, read from the resource strings.
        /// </summary>
        private string DefaultText
        {
            get
            {
                return ElriFenListTransferRes.SiteTreeControl_DefaultSelect;
            }
        }

    }
}
