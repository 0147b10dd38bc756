/*
 * Special values grouped into list ones, web ones, and others such as Today, Now, item page URLs
 * and Me.
 */
namespace ElriFen.SharePoint
{
    public enum SpecialFieldType
    {
        /* List */
        ListTitle,
        ListAbsoluteUrl,
        ListLink,
        /* Web */
        WebTitle,
        WebAbsoluteUrl,
        WebLink,
        Today,
        Now,
        ItemDispUrl,
        ItemEditUrl,
        Me
    }
}
