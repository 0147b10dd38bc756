/*
 * Formats picker entries for special fields under the group key WORKFLOWBOOST_SPECIALNODES. Values
 * are wrapped in the FieldNode start and end markers, and text is left as the base formatter gives
 * it. An entry counts as captured only when SpecialColumnHandler recognises it as a special field.
 */
using ElriFen.SharePoint.WebControls;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Workflow.Common
{
    public class SpecialPickerItemFormater : PickerItemFormater
    {
        public static readonly string WORKFLOWBOOST_SPECIALNODES = "__Special__";

        public SpecialPickerItemFormater()
            : base(WORKFLOWBOOST_SPECIALNODES)
        { }
        public SpecialPickerItemFormater(KeyWords keyWords)
            : base(WORKFLOWBOOST_SPECIALNODES, keyWords)
        { }

        public override string FormatText(string text)
        {
            return base.FormatText(text);
        }

        public override string FormatValue(string value)
        {
            // A value "X" comes out as FieldNodeStart + "X" + FieldNodeEnd, so it reads as a field
            // reference.
            return string.Format("{0}{1}{2}", FieldNode.FieldNodeStart, value, FieldNode.FieldNodeEnd);
        }

        public override bool IsCaptived(string text)
        {
            return SpecialColumnHandler.IsSpecialField(text);
        }

        public override string GetOriginalText(string text)
        {
            return text;
        }
    }
}
