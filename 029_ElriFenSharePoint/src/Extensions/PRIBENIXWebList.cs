// The workflow's code calls the same list SPBWebList.
global using SPBWebList = ElriFen.SharePoint.Extensions.PRIBENIXWebList;

using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.Extensions
{
    /// <summary>
    /// Webs opened for the caller (the subwebs of a web); disposing the list disposes them.
    /// </summary>
    public class PRIBENIXWebList : List<SPWeb>, IDisposable
    {
        public void Dispose()
        {
            foreach (SPWeb web in this)
            {
                if (web != null)
                {
                    web.Dispose();
                }
            }
            Clear();
        }
    }
}
