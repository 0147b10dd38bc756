/*
 * Disables item event firing when constructed and re-enables it in Dispose, for use around item
 * saves in a using block.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;

namespace ElriFen.ListTransfer.ItemCopy
{
    public class DisabledEventFiringScope : SPItemEventReceiver, IDisposable
    {
        public DisabledEventFiringScope()
        {
            EventFiringEnabled = false;
        }

        public void Dispose()
        {
            EventFiringEnabled = true;
        }
    }
}
