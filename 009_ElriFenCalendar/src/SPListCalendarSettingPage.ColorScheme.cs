using System.Web.UI.WebControls;
using Microsoft.SharePoint;

namespace ElriFen.Calendar
{
    public partial class SPListCalendarSettingPage
    {
        /// <summary>
        /// The value control of a colour rule for the chosen column: a yes/no list for a yes/no column, the column's
        /// choices for a choice column, else a text box that the page's script checks by the column's type.
        /// </summary>
        private void DecideColorSchemeValueControl(SPField field)
        {
            if (field is SPFieldBoolean)
            {
                CustomizeColorSettingSection_Value.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes), "1"));
                CustomizeColorSettingSection_Value.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No), "0"));
                SwitchColorValueControlTo(CustomizeColorSettingSection_Value.ID);
            }
            else if (field is SPFieldChoice)
            {
                foreach (string choice in ((SPFieldChoice)field).Choices)
                {
                    CustomizeColorSettingSection_Value.Items.Add(new ListItem(choice, choice));
                }
                SwitchColorValueControlTo(CustomizeColorSettingSection_Value.ID);
            }
            else
            {
                SwitchColorValueControlTo(CustomizeColorSettingSection_Input.ID);
                CustomizeColorSettingSection_Input.Attributes["bind-type"] = field.TypeAsString;
            }
        }
    }
}
