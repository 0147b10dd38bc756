using System;
using System.Globalization;

namespace ElriFen.Common.Extensions
{
    /// <summary>
    /// String helpers that the licence pages (020) call as extensions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the string as the format.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Whether the string holds the value, compared as the comparison says.
        /// </summary>
        public static bool Contains(this string text, string value, StringComparison comparison)
        {
            return text.IndexOf(value, comparison) >= 0;
        }
    }
}
