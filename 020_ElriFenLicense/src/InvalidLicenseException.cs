/*
 * Thrown when licence data cannot be decrypted or parsed; GetFeatureLicenses catches it to skip
 * unreadable entries.
 */
using System;

namespace ElriFen.License
{
    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException()
        { }

        public InvalidLicenseException(string message)
            : base(message)
        { }

        public InvalidLicenseException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
