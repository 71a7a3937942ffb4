using System;
using System.Security.Cryptography;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// Digests and encodings of request signs and passwords.
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// The MD5 digest of the text's UTF-8 bytes, as lower-case hex.
        /// </summary>
        public static string MD5(string text)
        {
            return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// The UTF-8 text of a base64 string.
        /// </summary>
        public static string FromBase64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
