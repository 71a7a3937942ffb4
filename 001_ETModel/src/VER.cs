namespace ETModel
{
    /// <summary>
    /// The switches of this server's version: the channel from the command line (--channel), the
    /// rest from the settings file.
    /// </summary>
    public static class VER
    {
        /// <summary>
        /// The GameChannel the channel option names (case ignored); None when it names none.
        /// </summary>
        public static int Channel => System.Enum.TryParse(App.Options?.Channel, true, out GameChannel channel) ? (int)channel : (int)GameChannel.None;

        /// <summary>
        /// The channel's number as config rows list it (BoxConfig.ChannelEnable).
        /// </summary>
        public static string GetChannelStr() => Channel.ToString();

        public static bool Disable => App.Options.Settings.Disable;

        public static bool DisableRegister => App.Options.Settings.DisableRegister;

        public static bool EnableCharge => App.Options.Settings.EnableCharge;

        public static bool EnableChargeRecord => App.Options.Settings.EnableChargeRecord;

        public static bool EnableFishAtlasAttrRate => App.Options.Settings.EnableFishAtlasAttrRate;

        public static bool EnableFishJunk => App.Options.Settings.EnableFishJunk;

        public static bool IsSupportZone => App.Options.Settings.IsSupportZone;

        public static bool SupportRefund => App.Options.Settings.SupportRefund;

        public static bool UseChargedScore => App.Options.Settings.UseChargedScore;

        public static bool UseVipFakeItem => App.Options.Settings.UseVipFakeItem;

        public static bool UseVoucherAsCash => App.Options.Settings.UseVoucherAsCash;
    }
}
