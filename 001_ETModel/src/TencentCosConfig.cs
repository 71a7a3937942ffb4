namespace ETModel
{
    /// <summary>
    /// A folder of a Tencent Cloud COS bucket and the key that signs its requests.
    /// </summary>
    public class TencentCosConfig
    {
        /// <summary>
        /// The folder's URL, e.g. https://bucket-1250000000.cos.ap-guangzhou.myqcloud.com/roles
        /// </summary>
        public string Folder { get; set; }

        public string SecretId { get; set; }

        public string SecretKey { get; set; }

        /// <summary>
        /// The token of a temporary key (x-cos-security-token); none for a permanent key.
        /// </summary>
        public string SessionToken { get; set; }

        /// <summary>
        /// How long a signature is valid, in seconds; null when unset.
        /// </summary>
        public int? SignExpireSeconds { get; set; }
    }
}
