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

        /// <summary>
        /// Where the stores' payment verify services are reached (the key is guessed; unset: their own addresses).
        /// </summary>
        public string BillingUrl { get; set; }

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

        /// <summary>
        /// The version switches VER reads; false unless set.
        /// </summary>
        public bool Disable { get; set; }

        public bool DisableRegister { get; set; }

        /// <summary>
        /// How many accounts a dist registers when the dist sets no limit of its own (the key is
        /// guessed; unset: no limit).
        /// </summary>
        public int MaxRegister { get; set; } = int.MaxValue;

        public bool EnableCharge { get; set; }

        public bool EnableChargeRecord { get; set; }

        public bool EnableFishAtlasAttrRate { get; set; }

        public bool EnableFishJunk { get; set; }

        public bool IsSupportZone { get; set; }

        public bool SupportRefund { get; set; }

        public bool UseChargedScore { get; set; }

        public bool UseVipFakeItem { get; set; }

        public bool UseVoucherAsCash { get; set; }

        /// <summary>
        /// Where roles are exported to and imported from in Tencent Cloud COS (the key is guessed;
        /// unset: none).
        /// </summary>
        public TencentCosConfig RoleCos { get; set; }
    }
}
