/*
 * Holds one picker entry: order, id, display name, description HTML and group. The values are set
 * only through the internal constructors and are exposed read-only.
 */
namespace ElriFen.PermissionBoost
{
    public class SPBPickerItem
    {
        private string m_descriptionHtml;
        private string m_group;
        private string m_id;
        private string m_name;
        private int m_order;

        /// <summary>
        /// Leaves every string null and the order at zero.
        /// </summary>
        internal SPBPickerItem()
        {
        }

        internal SPBPickerItem(int order, string id, string name, string descriptionHtml,string group)
        {
            m_order = order;
            m_id = id;
            m_name = name;
            m_descriptionHtml = descriptionHtml;
            m_group = group;
        }

        public string DescriptionHtml
        {
            get { return m_descriptionHtml; }
        }

        public string Group
        {
            get { return m_group; }
        }

        public string Id
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public int Order
        {
            get { return m_order; }
        }
    }
}
