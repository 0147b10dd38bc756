/*
 * Passes EnsurePeople straight through to ElriFen.SharePoint.PeopleUtility and adds no logic of
 * its own, so code in this namespace can call it by its short name.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.Foundation.SharePoint
{
    /// <summary>029's ElriFen.SharePoint.PeopleUtility under the name that 007 reaches.</summary>
    public static class PeopleUtility
    {
        public static SPPrincipal EnsurePeople(SPWeb web, string peopleName)
        {
            return global::ElriFen.SharePoint.PeopleUtility.EnsurePeople(web, peopleName);
        }
    }
}
