using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElriFen.Common.Encrypt
{
    /// <summary>
    /// TripleDES (CBC, PKCS7) of a text under a text key, as Base64: the body of a licence code (key: the code's
    /// first 36 characters) and the stored licence collections (key: the feature id). The 24-byte key and the 8-byte
    /// IV are the SHA-256 hash of the key text.
    /// </summary>
    public static class TripleDESEncrypt
    {
        public static string Encrypt(string text, string key)
        {
            using (TripleDES des = Create(key))
            using (ICryptoTransform encryptor = des.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>Text that is not Base64 throws FormatException; a wrong key or damaged text CryptographicException.</summary>
        public static string Decrypt(string text, string key)
        {
            byte[] cipher = Convert.FromBase64String(text);
            using (TripleDES des = Create(key))
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static TripleDES Create(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            byte[] desKey = new byte[24];
            byte[] iv = new byte[8];
            Array.Copy(hash, 0, desKey, 0, 24);
            Array.Copy(hash, 24, iv, 0, 8);
            TripleDES des = TripleDES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            des.Key = desKey;
            des.IV = iv;
            return des;
        }
    }
}
