/*
 * A named, sortable list of picker items. AddRange tolerates null, and GetDuplicatePicker finds
 * the first item whose Value also occurs in another group.
 */
using System.Collections.Generic;

namespace ElriFen.SharePoint.WebControls
{
	public class PickerItemGroup : List<PickerItem>
	{
        public int SortIndex { get; set; }

		private string m_groupName;

        public string GroupName
        {
            get { return m_groupName; }
            set { m_groupName = value; }
        }

        public bool IsQuery {get; set;}

        public PickerItemGroup(string groupName, int sort)
		{
			m_groupName = groupName;
            SortIndex = sort;
		}

        public PickerItemGroup(string groupName)
        {
            m_groupName = groupName;
            SortIndex = 0;
        }

        /// <summary>
        /// Hides List.AddRange rather than overriding it, so the null check applies only when the
        /// call is made through a PickerItemGroup reference.
        /// </summary>
        public void AddRange(IEnumerable<PickerItem> collection)
        {
            if (collection != null)
            {
                base.AddRange(collection);
            }
        }

        /// <summary>
        /// Scans this group in order and returns its own item, not the other group's. Returns null
        /// when either group is empty or no Value matches.
        /// </summary>
        public PickerItem GetDuplicatePicker(PickerItemGroup group)
        {
            foreach (var myPicker in this)
            {
                foreach (var picker in group)
                {
                    if (myPicker.Value == picker.Value)
                    {
                        return myPicker;
                    }
                }
            }

            return null;
        }
	}
}
