/*
 * User actions on calendar items, numbered zero through four.
 */
namespace ElriFen.Calendar
{
    /// <summary>
    /// User action.
    /// </summary>
    public enum Action
    {
        Add = 0
        , Edit = 1
        , Delete = 2
        , Activate = 3
        , Deactivate = 4
    }
}
