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

        /// <summary>
        /// The base64 of the text's UTF-8 bytes, each XORed in turn with the key's UTF-8 bytes when a
        /// key is given (the scheme is guessed from the callers, which all pass no key and read it back
        /// with Decrypt64).
        /// </summary>
        public static string Encrypt64(string text, string key = null)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
        }

        /// <summary>
        /// The text Encrypt64 made, under the same key.
        /// </summary>
        public static string Decrypt64(string text, string key = null)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text), key));
        }

        private static byte[] Xor(byte[] bytes, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return bytes;
            }

            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= keyBytes[i % keyBytes.Length];
            }

            return bytes;
        }
    }
}