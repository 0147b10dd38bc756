/*
 * Turns picker selections into reference tags. Column, variable and special items each copy their
 * Text to Title and their Value to TagName. Only column tags also carry the site, web, list and
 * field identity. The methods are static and keep no state.
 */
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Workflow.Controls.Data
{
    public class TagReferenceFactory
    {
        public static ColumnReferenceTag CreateColumnReferenceTag(ColumnPickerItem pickerItem)
        {
            // FieldType is stored as its ToString text rather than as the original value; a null
            // pickerItem throws on the first property read.
            ColumnReferenceTag columnReferenceTag = new ColumnReferenceTag
            {
                 Title=pickerItem.Text,
                 TagName=pickerItem.Value,
                 SiteId=pickerItem.SiteID,
                 WebId=pickerItem.WebID,
                 ListId=pickerItem.ListID,
                 FieldTitle=pickerItem.FieldTitle,
                 FieldType=pickerItem.FieldType.ToString()
            };
            return columnReferenceTag;
        }
        public static VariableReferenceTag CreateVariableReferenceTag(VariablePickerItem pickerItem)
        {
            VariableReferenceTag variableReferenceTag = new VariableReferenceTag
            {
                Title=pickerItem.Text,
                TagName=pickerItem.Value
            };
            return variableReferenceTag;
        }

        public static SpecialReferenceTag CreateSpecialReferenceTag(SpecialPickerItem pickerItem)
        {
            SpecialReferenceTag specialReferenceTag = new SpecialReferenceTag
            {
                Title = pickerItem.Text,
                TagName = pickerItem.Value
            };
            return specialReferenceTag;
        }
    }
}
