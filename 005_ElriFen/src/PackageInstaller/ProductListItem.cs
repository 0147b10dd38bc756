/*
 * Shows one product as a fixed-size row whose label fills it, and carries the product's data for
 * the form that lists it. Selecting a row restyles it and resets its sibling rows in the same
 * parent, so one row at a time looks selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// One row of the product list: the product's title in a label. Clicking the title selects the
    /// row; PackageForm also handles the title's Click to show the product.
    /// </summary>
    public class ProductListItem : UserControl
    {
        /// <summary>
        /// Background of the selected row; SplashScreen uses the same value for its background.
        /// </summary>
        private static readonly Color SelectedColor = Color.FromArgb(16, 92, 160);

        /// <summary>
        /// Plain holders set and read through the properties below; this class itself never uses
        /// them.
        /// </summary>
        private Product productInfo;
        private string discription = string.Empty;
        private Guid solutionId = Guid.Empty;
        private string setupFileName = string.Empty;
        private Label titleLabel;

        public ProductListItem()
        {
            this.titleLabel = new Label();
            // The label fills the item, so a click anywhere on the row reaches the label; that is
            // why selection is wired to the label's Click.
            this.titleLabel.Dock = DockStyle.Fill;
            this.titleLabel.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.ForeColor = Color.White;
            this.titleLabel.BackColor = Color.Transparent;
            this.titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.titleLabel.Padding = new Padding(20, 0, 0, 0);
            this.titleLabel.Cursor = Cursors.Hand;
            this.titleLabel.Click += new EventHandler(TitleLabel_Click);
            this.Controls.Add(this.titleLabel);

            this.BackColor = Color.Transparent;
            this.Margin = new Padding(0);
            // With a zero margin, rows touch in the stacked panel; each row is a fixed 261 by 30
            // pixels.
            this.Size = new Size(261, 30);
        }

        #region Properties

        public Product ProductInfo
        {
            get { return productInfo; }
            set { productInfo = value; }
        }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public string Discription
        {
            get { return discription; }
            set { discription = value; }
        }

        public Guid SolutionId
        {
            get { return solutionId; }
            set { solutionId = value; }
        }

        public string SetupFileName
        {
            get { return setupFileName; }
            set { setupFileName = value; }
        }

        /// <summary>
        /// The title label; its Parent is this item.
        /// </summary>
        public Label TitleControl
        {
            get { return titleLabel; }
        }
        #endregion

        /// <summary>
        /// Marks this item as the selected one and clears the mark from the other items of the list.
        /// </summary>
        public new void Select()
        {
            // Declared with new, so this runs only through a ProductListItem reference; a call
            // through a Control reference reaches the base Select. Without a parent, only this
            // item is marked.
            if (this.Parent != null)
            {
                foreach (Control control in this.Parent.Controls)
                {
                    ProductListItem item = control as ProductListItem;
                    if (item != null && item != this)
                    {
                        item.BackColor = Color.Transparent;
                        // Each restyle builds a new Font from the current one, keeping its face
                        // and size and changing only the style.
                        item.titleLabel.Font = new Font(item.titleLabel.Font, FontStyle.Regular);
                    }
                }
            }
            this.BackColor = SelectedColor;
            this.titleLabel.Font = new Font(this.titleLabel.Font, FontStyle.Bold);
        }

        private void TitleLabel_Click(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            // Only a left-button mouse click selects; other buttons and Click events that carry no
            // mouse data leave the selection alone.
            if (me != null && me.Button == MouseButtons.Left)
            {
                Select();
            }
        }
    }
}
