/*
 * Passes an SPField unchanged to the shared field check and returns that check's answer.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.Foundation.SharePoint
{
    /// <summary>029's ElriFen.SharePoint.FieldUtility under the name that 007 reaches.</summary>
    public static class FieldUtility
    {
        public static bool IsListCommonField(SPField field)
        {
            // Any field, null included, is passed through unchecked, so results always match the
            // shared version.
            return global::ElriFen.SharePoint.FieldUtility.IsListCommonField(field);
        }
    }
}
