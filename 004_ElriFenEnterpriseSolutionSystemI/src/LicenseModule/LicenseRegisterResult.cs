/*
 * Outcome of a license registration by file or by code, with a message.
 */
namespace ElriFen.EnterpriseSolution.SystemInterface.LicenseModule
{
    public class LicenseRegisterResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
