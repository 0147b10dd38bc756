/*
 * Shared product name and version strings, plus the names used for the jQuery, jQuery UI and
 * jQuery UI stylesheet libraries.
 */
using System;

namespace ElriFen.ListManagement
{
    public class Constants
    {
        public static readonly string ProductName = "ElriFen.ListManagement.Basic";

        public static readonly string Version = "1.0";

        //Javascript lib.

        public static readonly string JQuery = "ElriFenJQuery";

        public static readonly string JQueryUi = "ElriFenJQueryUI";

        public static readonly string JQueryUiCss = "ElriFenJQueryUICss";        
    }
}
