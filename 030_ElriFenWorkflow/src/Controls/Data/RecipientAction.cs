/*
 * Five recipient actions: add, edit, delete, and web or list selection.
 */
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Controls.Data
{
    public enum RecipientAction
    {
        Add,
        Edit,
        Delete,
        SelectWeb,
        SelectList
    }
}
