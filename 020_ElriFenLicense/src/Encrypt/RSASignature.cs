using System;
using System.Security.Cryptography;
using System.Text;

namespace ElriFen.Common.Encrypt
{
    /// <summary>
    /// Checks an RSA signature (SHA-1, PKCS#1 v1.5) against a public key given as XML (Modulus, Exponent).
    /// It verifies only: the product ships public keys and has no way to sign.
    /// </summary>
    public static class RSASignature
    {
        /// <summary>
        /// True when the Base64 signature is the key owner's signature of the UTF-8 bytes of data. A signature that is
        /// not Base64 throws FormatException; a key or signature the provider cannot use gives false.
        /// </summary>
        public static bool VerifySignature(string data, string signature, string rsaKeyXml)
        {
            byte[] signatureBytes = Convert.FromBase64String(signature);
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(rsaKeyXml);
                    if (!rsa.PublicOnly)
                    {
                        throw new CryptographicException("A verification key must be a public key.");
                    }
                    using (SHA1 sha1 = SHA1.Create())
                    {
                        return rsa.VerifyData(dataBytes, sha1, signatureBytes);
                    }
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
