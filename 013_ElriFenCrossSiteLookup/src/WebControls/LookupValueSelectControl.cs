/*
 * Holds a selected lookup value and its display text as plain, unvalidated properties on a
 * composite web control, plus an option resources string that can only be assigned.
 */
using ElriFen.SharePoint;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.CrossSiteLookup.WebControls
{
	public class LookupValueSelectControl : CompositeControl
	{
		private string optionResources;

		private string selectValue;

		private string selectText;

		public virtual string SelectText
		{
			get { return selectText; }
			set { selectText = value; }
		}
	
		public virtual string SelectValue
		{
			get { return selectValue; }
			set { selectValue = value; }
		}

		/// <summary>
		/// Has no getter, so callers can set it but never read it back.
		/// </summary>
		public virtual string OptionResources
		{
			set { optionResources = value; }
		}
	}
}
