/*
 * Serves the texts of ElriFen_CascadedLookup.resx in the current UI language, through one
 * SPBResourceReader created on first use.
 */
using System.Globalization;
using ElriFen.SharePoint;

namespace ElriFen.CascadedLookup.Resources
{
    /// <summary>The texts of ElriFen_CascadedLookup.resx in the current user interface language.</summary>
    internal static class ElriFen_CascadedLookup
    {
        private static SPBResourceReader reader;

        private static uint Lcid
        {
            get { return (uint)CultureInfo.CurrentUICulture.LCID; }
        }

        private static SPBResourceReader Reader
        {
            get
            {
                if (reader == null)
                    reader = new SPBResourceReader("ElriFen_CascadedLookup", Lcid);
                return reader;
            }
        }

        internal static string Message_AllItemDisplayedForNoFilter
        {
            // Looked up at each call with the LCID then current.
            get { return Reader.GetText("Message_AllItemDisplayedForNoFilter", Lcid); }
        }
    }
}
