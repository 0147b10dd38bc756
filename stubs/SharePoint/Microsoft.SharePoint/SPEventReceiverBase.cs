// Stand-in for Microsoft.SharePoint.SPEventReceiverBase, which no registry serves: the base of event receivers;
// event firing is switched on and off per thread.
using System;

namespace Microsoft.SharePoint
{
    public partial class SPEventReceiverBase
    {
        [ThreadStatic] static bool firingDisabled;

        internal static bool FiringEnabled { get { return !firingDisabled; } }

        protected bool EventFiringEnabled
        {
            get { return !firingDisabled; }
            set { firingDisabled = !value; }
        }

        public void DisableEventFiring() { firingDisabled = true; }

        public void EnableEventFiring() { firingDisabled = false; }
    }
}
