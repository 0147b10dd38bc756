using System.Collections.Generic;
using Microsoft.SharePoint;


namespace ElriFen.SharePoint.Extensions
{
    public static class SPWebExtension
    {
        public static PRIBENIXWebList GetSubwebs(this SPWeb web)
        {
            PRIBENIXWebList list = new PRIBENIXWebList();
            var subwebs = web.GetSubwebsForCurrentUser();
            // The cast assumes that the collection returned for the current user can be enumerated
            // as SPWeb. Only webs that user can see are listed.
            list.AddRange((IEnumerable<SPWeb>)subwebs);
            return list;
        }
    }
}
