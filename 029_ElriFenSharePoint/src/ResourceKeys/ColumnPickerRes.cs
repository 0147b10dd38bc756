/*
 * Reads the single localized text InsertColumnSelectionText from the ColumnPickerRes set, fetching
 * the reader from InternalResourceManager.Manager on every access.
 */
namespace ElriFen.SharePoint.ResourceKeys
{
    internal class ColumnPickerRes
    {
        private static readonly string resourceFileName = "ColumnPickerRes";
        
        private static PRIBENIXResourceReader Reader
        {
            get { return InternalResourceManager.Manager.GetResourceReader(resourceFileName); }
        }


        internal static string InsertColumnSelectionText
        {
            get
            {
                return Reader.GetText("InsertColumnSelectionText");
            }
        }
    }
}
