/*
 * Three values that tell apart a list, a content type, and a content type used on a list.
 */
namespace ElriFen.SharePoint
{
    public enum AssociationType
    {
        List,
        ContentType,
        ContentTypeOnList
    }
}
