/*
 * Reads InsertOperator from the OperatorPickerRes set, a different set from the one
 * AdvancedConditionEditorRes uses for its own InsertOperator key.
 */
namespace ElriFen.SharePoint.ResourceKeys
{
    internal class OperatorPickerRes
    {
        private static readonly string resourceFileName = "OperatorPickerRes";
        
        private static PRIBENIXResourceReader Reader
        {
            get { return InternalResourceManager.Manager.GetResourceReader(resourceFileName); }
        }

        internal static string InsertOperator
        {
            get
            {
                return Reader.GetText("InsertOperator");
            }
        }
    }
}
