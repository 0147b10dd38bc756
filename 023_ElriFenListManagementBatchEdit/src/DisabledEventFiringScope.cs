/*
 * Turns item event firing off for its lifetime: the constructor disables it and Dispose turns it
 * back on, so it can wrap item updates in a using block.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.ListManagement.BatchEdit
{
    public class DisabledEventFiringScope : SPItemEventReceiver, IDisposable
    {
        public DisabledEventFiringScope()
            : base()
        {
            this.EventFiringEnabled = false;
        }

        public void Dispose()
        {
            this.EventFiringEnabled = true;
        }
    }
}
