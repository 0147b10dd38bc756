using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;


namespace ElriFen.SharePoint.Extensions
{
    public static class SPWebExtension
    {
        public static PRIBENIXWebList GetSubwebs(this SPWeb web)
        {
            PRIBENIXWebList list = new PRIBENIXWebList();
            var subwebs = web.GetSubwebsForCurrentUser();
            // Only webs that the current user can see are listed.
            list.AddRange(subwebs.Cast<SPWeb>());
            return list;
        }
    }
}
