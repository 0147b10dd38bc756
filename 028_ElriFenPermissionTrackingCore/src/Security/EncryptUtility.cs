/*
 * Hashes a string with MD5 and returns the 16-byte digest as Base64, which is always 24 characters
 * ending in "==".
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace ElriFen.PermissionTracking.Core.Security
{
    public static class EncryptUtility
    {
        #region Public Methods

        public static string MD5Encrypt(string input)
        {
            string result = string.Empty;
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.Default is the machine's ANSI code page, so non-ASCII input can hash
                // differently on machines with different code pages.
                var hashedBytes = md5.ComputeHash(Encoding.Default.GetBytes(input));

                result = Convert.ToBase64String(hashedBytes);
            }

            return result;
        }

        #endregion
    }
}
