namespace ETHotfix
{
    /// <summary>
    /// Attributes a battle field sets on a unit outright (BattleData.SetSpecialAttr).
    /// </summary>
    public static class MyPropType
    {
        public const string Hp = nameof(Hp);
        public const string AtkSpeed = nameof(AtkSpeed);
        public const string AtnPercent = nameof(AtnPercent);
        public const string IntPercent = nameof(IntPercent);
    }
}
