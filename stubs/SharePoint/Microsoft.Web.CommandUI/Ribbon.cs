// Stand-in for Microsoft.Web.CommandUI.Ribbon, which no registry serves: the ribbon control's state:
// the tabs made available, the IDs trimmed away, the initial tab and whether it is shown or minimized.
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Microsoft.Web.CommandUI
{
    public partial class Ribbon : Control
    {
        private readonly List<string> availableTabs = new List<string>();
        private readonly HashSet<string> trimmedIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Ribbon()
        {
            CommandUIVisible = true;
        }

        public bool CommandUIVisible { get; set; }
        public bool Minimized { get; set; }
        public string InitialTabId { get; set; }

        protected IList<string> AvailableTabs
        {
            get { return availableTabs; }
        }

        public void MakeTabAvailable(string tabId)
        {
            if (!availableTabs.Contains(tabId))
                availableTabs.Add(tabId);
        }

        public bool IsTabAvailable(string tabId)
        {
            return availableTabs.Contains(tabId) && !trimmedIds.Contains(tabId);
        }

        public void TrimById(string id)
        {
            trimmedIds.Add(id);
        }

        protected bool IsTrimmed(string id)
        {
            return trimmedIds.Contains(id);
        }
    }
}
