/*
 * Carries the result of a license lookup: validity, a message with a flag for whether to show it,
 * farm and server details, version, type, dates and purchase information.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.LicenseModule
{
    public class LicenseInfo
    {
        public bool IsValid { get; set; }

        public bool ShowMessage { get; set; }

        public string Message { get; set; }

        public string FarmId { get; set; }

        public int NumberOfServersInFarm { get; set; }

        public Version Version { get; set; }

        public string LicenseType { get; set; }

        /// <summary>
        /// Both expiration dates are strings rather than DateTime, so callers compare or show them
        /// as text.
        /// </summary>
        public string ExpirationDate { get; set; }

        public string Category { get; set; }

        public string PurchaseLink { get; set; }

        public string PurchaseMsg { get; set; }

        public string PremiumSupportExpirationDate { get; set; }

        /// <summary>
        /// ServerAmount is a string, unlike NumberOfServersInFarm, which is an int.
        /// </summary>
        public string ServerAmount { get; set; }

    }
}
