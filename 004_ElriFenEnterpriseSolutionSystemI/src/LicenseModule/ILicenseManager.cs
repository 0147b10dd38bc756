/*
 * Contract for reading license details and status for a product described by a LicenseParameter,
 * and for registering a license for a feature, either from a file or from a code.
 */
using System;

namespace ElriFen.EnterpriseSolution.SystemInterface.LicenseModule
{
    public interface ILicenseManager
    {
        LicenseInfo GetLicenseInfo(LicenseParameter paremeter);
        LicenseRegisterResult RegisterLicenseFile(Guid featureId, string serverFileName);
        LicenseRegisterResult RegisterLicenseCode(Guid featureId, string code);
        LicenseStatus GetLicenseStatus(LicenseParameter paremeter);

    }
   
}
