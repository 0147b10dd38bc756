using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.SharePoint.WebControls
{
	/// <summary>
	/// This class wraps an Object containing Text and Value of individual PickerItems that is used by PickerOperator
	/// </summary>
	public class PickerItem
	{
		/// <summary>
		/// The text displayed in PickerOperator for this item.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// The value for this item.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// The prefix of the list the item's column belongs to, when a picker offers several lists.
		/// </summary>
		public string Prefix { get; set; }
	}
}
