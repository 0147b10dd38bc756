using System.Collections.Generic;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// The wizard's pages in order. Pages append the pages that follow them as the wizard goes.
    /// </summary>
    public class InstallerControlList : List<InstallerControl>
    {
    }
}
