// Stand-in for Microsoft.SharePoint.Administration.SPGlobalAdmin, which no registry serves:
// the server's culture (the culture the operating system was installed with).
using System.Globalization;

namespace Microsoft.SharePoint.Administration
{
    public class SPGlobalAdmin
    {
        public static CultureInfo ServerCulture
        {
            get { return CultureInfo.InstalledUICulture; }
        }
    }
}
