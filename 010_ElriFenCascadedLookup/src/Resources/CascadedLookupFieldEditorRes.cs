/*
 * Serves the field editor's texts in the current UI language: each property looks up its key
 * through one shared SPBResourceReader, which is created on first use. The language is read again
 * from the current UI culture on every lookup, so the same property can return different texts on
 * different threads or requests.
 */
using System.Globalization;
using ElriFen.SharePoint;

namespace ElriFen.CascadedLookup.Resources
{
    /// <summary>The texts of CascadedLookupFieldEditorRes.resx in the current user interface language.</summary>
    internal static class CascadedLookupFieldEditorRes
    {
        /// <summary>
        /// Created once, lazily, by Reader, using the LCID in effect at that moment. Later lookups
        /// still pass their own current LCID.
        /// </summary>
        private static SPBResourceReader reader;

        private static uint Lcid
        {
            // The LCID of the current UI culture, cast to uint; for example 1033 for en-US.
            get { return (uint)CultureInfo.CurrentUICulture.LCID; }
        }

        private static SPBResourceReader Reader
        {
            get
            {
                // The first property read creates the reader, and every later read reuses it.
                if (reader == null)
                    reader = new SPBResourceReader("CascadedLookupFieldEditorRes", Lcid);
                return reader;
            }
        }

        internal static string AddNewFilter
        {
            // Each property passes its own name as the resource key, so a renamed property needs
            // its key in the .resx renamed to match.
            get { return Reader.GetText("AddNewFilter", Lcid); }
        }

        internal static string CascadedViewFilterTitle
        {
            get { return Reader.GetText("CascadedViewFilterTitle", Lcid); }
        }

        internal static string ConvertFromLink_Text
        {
            get { return Reader.GetText("ConvertFromLink_Text", Lcid); }
        }

        internal static string DeadlockErrorMessage
        {
            get { return Reader.GetText("DeadlockErrorMessage", Lcid); }
        }

        internal static string EmptyFieldValueFormat
        {
            get { return Reader.GetText("EmptyFieldValueFormat", Lcid); }
        }

        internal static string FilterByField
        {
            get { return Reader.GetText("FilterByField", Lcid); }
        }

        internal static string FilterFieldSameError
        {
            get { return Reader.GetText("FilterFieldSameError", Lcid); }
        }

        internal static string FilterSettingsTitle
        {
            get { return Reader.GetText("FilterSettingsTitle", Lcid); }
        }

        internal static string FilterTitleDesc
        {
            get { return Reader.GetText("FilterTitleDesc", Lcid); }
        }

        internal static string HasNoAdditionalFields
        {
            get { return Reader.GetText("HasNoAdditionalFields", Lcid); }
        }

        internal static string LinkFieldTitle
        {
            get { return Reader.GetText("LinkFieldTitle", Lcid); }
        }

        internal static string NoFilter
        {
            get { return Reader.GetText("NoFilter", Lcid); }
        }

        internal static string None
        {
            get { return Reader.GetText("None", Lcid); }
        }

        internal static string ParentFieldSameError
        {
            get { return Reader.GetText("ParentFieldSameError", Lcid); }
        }

        internal static string ParentFieldTitle
        {
            get { return Reader.GetText("ParentFieldTitle", Lcid); }
        }

        internal static string ShowEmptyCheckBox
        {
            get { return Reader.GetText("ShowEmptyCheckBox", Lcid); }
        }

        internal static string UseViewSortingTitle
        {
            get { return Reader.GetText("UseViewSortingTitle", Lcid); }
        }
    }
}
