/*
 * Two picker item kinds: SpecialPickerItem adds nothing, and VariablePickerItem carries a
 * Variable.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.SharePoint.WebControls
{
	public class SpecialPickerItem : PickerItem
	{
	}

    public class VariablePickerItem : PickerItem
    {
        public Variable Variable { set; get; }
    }
}
