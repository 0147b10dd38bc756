// Stand-in for Microsoft.SharePoint.WebControls.IFieldEditor, which no registry serves:
// the contract of a custom field type's editor on the column settings page.
namespace Microsoft.SharePoint.WebControls
{
    public interface IFieldEditor
    {
        bool DisplayAsNewSection { get; }
        void InitializeWithField(SPField field);
        void OnSaveChange(SPField field, bool isNewField);
    }
}
