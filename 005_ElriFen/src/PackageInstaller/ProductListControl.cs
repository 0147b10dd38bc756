/*
 * Holds the installer's product rows in one scrolling column. AllItems gathers the ProductListItem
 * children in Controls order and skips any other control placed in the panel.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// The product list: items stacked top down in the order they are added.
    /// </summary>
    public class ProductListControl : FlowLayoutPanel
    {
        public ProductListControl()
        {
            this.FlowDirection = FlowDirection.TopDown;
            // Without wrapping, rows run downward and AutoScroll adds a vertical scroll bar
            // instead of a new column being started.
            this.WrapContents = false;
            this.AutoScroll = true;
        }

        public List<ProductListItem> AllItems()
        {
            List<ProductListItem> items = new List<ProductListItem>();
            foreach (Control control in this.Controls)
            {
                ProductListItem item = control as ProductListItem;
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
