namespace ETModel
{
    /// <summary>
    /// The switches of the settings file besides its servers.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Where data acquisition reports go.
        /// </summary>
        public string DataAcquisitionUrl { get; set; }

        public bool DisableGooglePush { get; set; }

        public bool EnableAntiAddiction { get; set; }

        public bool EnableDataAcquisition { get; set; }

        public bool EnableWhiteDist { get; set; }

        public bool SupportVoucher { get; set; }

        public bool SupportSandbox { get; set; }

        /// <summary>
        /// Whether the fake store (purchases that need no payment) is open; false unless set.
        /// </summary>
        public bool SupportFakeStore { get; set; }

        /// <summary>
        /// The ID card number a test role's real-name data carries.
        /// </summary>
        public string TestIDCard { get; set; }

        /// <summary>
        /// The key a session's auth checksum is made with.
        /// </summary>
        public string AuthKey { get; set; }
    }
}
