using System;
using System.Text;

namespace ElriFen.PermissionTracking.Core.FormatConvert
{
    /// <summary>
    /// Round-trips text through Base64 using UTF-8 bytes. For example, "ab" encodes to "YWI=".
    /// </summary>
    public static  class StringConverter
    {
        /// <summary>
        /// Encode normal string
        /// </summary>
        /// <param name="input"> normal string input </param>
        /// <returns> the encoded string  </returns>
        public static string NormalStringConvertToBase64String(string input)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
        }

        /// <summary>
        /// Decode encoded string
        /// </summary>
        /// <param name="input"> encoded string input </param>
        /// <returns> the decoded string </returns>
        public static string Base64StringConvertToNormalString(string input)
        {
            // Throws FormatException when the input is not valid Base64.
            return Encoding.UTF8.GetString(Convert.FromBase64String(input));
        }
    }
}
