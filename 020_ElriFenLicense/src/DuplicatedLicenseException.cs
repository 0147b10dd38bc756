using System;
using ElriFen.License.Resources;

namespace ElriFen.License
{
    /// <summary>A licence code that is stored already.</summary>
    public class DuplicatedLicenseException : Exception
    {
        public DuplicatedLicenseException()
            : base(ExceptionMessageRes.DuplicatedLicense)
        { }
    }
}
