/*
 * Pairs a view's display field names with the ViewItems shown in it. The constructor starts both
 * lists empty, but the setters accept any list, including null.
 */
using System.Collections.Generic;

namespace ElriFen.ListTransfer.Data
{
    public class ViewItemCollection
    {
        private List<string> displayFieldNames;

        private List<ViewItem> items;

        public ViewItemCollection()
        {
            DisplayFieldNames = new List<string>();
            Items = new List<ViewItem>();
        }

        public List<string> DisplayFieldNames
        {
            get
            {
                return displayFieldNames;
            }
            set
            {
                displayFieldNames = value;
            }
        }

        public List<ViewItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }
    }
}
