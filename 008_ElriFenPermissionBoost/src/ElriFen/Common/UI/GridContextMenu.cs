/*
 * Enums for a grid control's UI version and for its cells' horizontal and vertical text alignment.
 */
namespace ElriFen.Common.UI
{
    public enum GridControlUIVersion
    {
        SP2007,
        SP2010
    }

    public enum CellTextAlign
    {
        Left,
        Center,
        Right,
        Justify,
        Inherit
    }

    public enum CellVerticalAlign
    {
        Top,
        Middle,
        Bottom,
        Inherit
    }
}
