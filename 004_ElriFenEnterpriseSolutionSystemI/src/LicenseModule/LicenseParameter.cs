/*
 * Identifies the product whose license is checked; passed to both GetLicenseInfo and
 * GetLicenseStatus of ILicenseManager.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.LicenseModule
{
    public class LicenseParameter
    {
        public string ProductName { get; set; }
        public Guid ProductId { get; set; }
        public string BuyUrl { get; set; }
        public Version Version { get; set; }
        public DateTime ReleaseDate { get; set; }
     
    }
}
