using System;
using System.Security.Cryptography;
using System.Text;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Requests to Tencent Cloud COS: the objects' URLs and the signature of a request (COS XML API
    /// v5: HMAC-SHA1, no signed headers or query parameters).
    /// </summary>
    public static class TencentCosHelper
    {
        public static TencentCosConfig GetRoleCosConfig()
        {
            return App.Options.Settings?.RoleCos;
        }

        /// <summary>
        /// The folder's URL; null without a config.
        /// </summary>
        public static string ResolveFolderUrl(TencentCosConfig config)
        {
            return config?.Folder;
        }

        public static string BuildObjectUrl(string folder, string objectName)
        {
            return folder.TrimEnd('/') + "/" + objectName;
        }

        /// <summary>
        /// The Authorization header of the request; null without a key (the request is then sent
        /// unsigned).
        /// </summary>
        public static string BuildAuthorization(string method, string url, string secretId, string secretKey, int expireSeconds)
        {
            return BuildAuthorizationDebug(method, url, secretId, secretKey, expireSeconds, out _, out _, out _, out _);
        }

        /// <summary>
        /// As BuildAuthorization, with the texts the signature is made of: the request's text, the
        /// text signed, the key time and the signature.
        /// </summary>
        public static string BuildAuthorizationDebug(string method, string url, string secretId, string secretKey, int expireSeconds,
            out string httpString, out string stringToSign, out string signTime, out string signature)
        {
            httpString = stringToSign = signTime = signature = null;
            if (string.IsNullOrEmpty(secretId) || string.IsNullOrEmpty(secretKey))
            {
                return null;
            }

            long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            signTime = $"{start};{start + expireSeconds}";
            string signKey = HmacSha1(secretKey, signTime);
            string path = Uri.UnescapeDataString(new Uri(url).AbsolutePath);
            httpString = $"{method.ToLowerInvariant()}\n{path}\n\n\n";
            stringToSign = $"sha1\n{signTime}\n{Sha1(httpString)}\n";
            signature = HmacSha1(signKey, stringToSign);
            return $"q-sign-algorithm=sha1&q-ak={secretId}&q-sign-time={signTime}&q-key-time={signTime}" +
                   $"&q-header-list=&q-url-param-list=&q-signature={signature}";
        }

        private static string HmacSha1(string key, string text)
        {
            using HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key));
            return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static string Sha1(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
