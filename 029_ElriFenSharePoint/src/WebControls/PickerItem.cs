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
	}
}
