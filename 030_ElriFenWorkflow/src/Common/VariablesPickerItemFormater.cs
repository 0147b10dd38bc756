/*
 * Maps workflow variable names between the bare name, the picker label and the bracketed
 * expression text. FormatText changes only the label, so a custom display group never changes the
 * stored value, which always uses VariablePrefix. IsCaptived and GetOriginalText work on the name
 * without its brackets and strip "Variable." back off.
 */
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// Formats workflow variables for pickers and expressions: a variable "Total" is written
    /// "[Variable.Total]" and shown as "Variable.Total" (or "&lt;group&gt;.Total" when a display
    /// group is given).
    /// </summary>
    public class VariablesPickerItemFormater : PickerItemFormater
    {
        public static readonly string VariablePrefix = "Variable";

        private readonly string displayPrefix;

        public VariablesPickerItemFormater(KeyWords keyWords)
            : this(null, keyWords)
        {
        }

        public VariablesPickerItemFormater(string displayPrefix, KeyWords keyWords)
            : base(VariablePrefix, keyWords)
        {
            this.displayPrefix = string.IsNullOrEmpty(displayPrefix) ? VariablePrefix : displayPrefix;
        }

        public override string FormatText(string text)
        {
            return string.Format("{0}.{1}", displayPrefix, text);
        }

        public override string FormatValue(string value)
        {
            // Null or empty input is returned as it is, without brackets.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return string.Format("{0}{1}.{2}{3}", FieldNode.FieldNodeStart, VariablePrefix, value, FieldNode.FieldNodeEnd);
        }

        public override bool IsCaptived(string text)
        {
            // "Variable.Total" is accepted. "Variable." fails, since its length 9 is not above 9,
            // and "variable.x" fails because the prefix check is case-sensitive.
            return text != null && text.StartsWith(VariablePrefix + ".") && text.Length > VariablePrefix.Length + 1;
        }

        public override string GetOriginalText(string text)
        {
            // A text that is not a variable gives an empty string, not null.
            return IsCaptived(text) ? text.Substring(VariablePrefix.Length + 1) : string.Empty;
        }
    }
}
