/*
 * Three separate flags from GetLicenseStatus: product expiry, premium support expiry, and the
 * actual server amount outnumbering its limit.
 */
namespace ElriFen.EnterpriseSolution.SystemInterface.LicenseModule
{
    public class LicenseStatus
    {
        public bool IsProductExpirationDateExpired { get; set; }
        public bool IsPremiumSupportExpirationDateExpired { get; set; }
        public bool IsActualServerAmountOutnumber { get; set; }
    }
}
