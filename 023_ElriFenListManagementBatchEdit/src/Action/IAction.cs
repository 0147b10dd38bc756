namespace ElriFen.ListManagement.BatchEdit.Action
{
    /// <summary>
    /// Marks the product's actions (the edits run by the edit pages, the PDF stream of the preview page).
    /// No caller reaches an action through this interface; each is called through its own class or ICommand.
    /// </summary>
    public interface IAction
    {
    }
}
