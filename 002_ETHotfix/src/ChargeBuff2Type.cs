namespace ETHotfix
{
    /// <summary>
    /// The second charge buff's rows (ChargeBuff2Config, one per battle type) by play, as
    /// Role.AddChargeBuff2Times takes them.
    /// </summary>
    public static class ChargeBuff2Type
    {
        // The holy vault's row: its battle type (BattleType.HolyVault).
        public const int HolyVault1 = (int)BattleType.HolyVault;
    }
}
