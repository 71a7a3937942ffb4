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
        /// The MD5 of the values' texts one after the other, the last usually a secret key; the
        /// same values give the same checksum.
        /// </summary>
        public static string MakeChecksum(params object[] values)
        {
            return MD5(string.Concat(values));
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
