namespace DATA
{
    /// <summary>
    /// Keys of the client's tip texts that the unit commands answer with; each key is its own
    /// name, as ResponseUtil.CommonError takes it (e.g. "NotEnough_Gold").
    /// </summary>
    public static class TipKey
    {
        public const string NotEnough_Gold = nameof(NotEnough_Gold);
        public const string NotEnough_HeroDust = nameof(NotEnough_HeroDust);
        public const string NotEnough_UnitExp = nameof(NotEnough_UnitExp);
        public const string Unit_Link_Dwon = nameof(Unit_Link_Dwon);
        public const string Unit_Link_Rebirth = nameof(Unit_Link_Rebirth);
        public const string Unit_QualityUp_UnAvailable = nameof(Unit_QualityUp_UnAvailable);
        public const string Unit_Resonate_Rebirth = nameof(Unit_Resonate_Rebirth);
        public const string Unit_RiseQuality_MaxLevel = nameof(Unit_RiseQuality_MaxLevel);
    }
}
