namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) the resonance commands send.
    /// </summary>
    public static class MsgType
    {
        // Unit is the unit refresh (30, unit IID); the other numbers are guessed from the callers.
        public const int Unit = ExtraMessageType.Unit;
        public const int Role_HolySet = 125;
        public const int Unit_Ext_ResMax = 126;
        public const int Resonate_Level_Change = 127;
    }
}
