namespace ETHotfix
{
    /// <summary>
    /// Keys of values kept in a unit's battle data (BattleData.QueryInt/SetOther).
    /// </summary>
    public static class AttribType
    {
        public const string ControlValue = nameof(ControlValue);
        public const string DefPercent = nameof(DefPercent);
        public const string ResPercent = nameof(ResPercent);
        public const string Motion_Attack = nameof(Motion_Attack);
        public const string Motion_Die = nameof(Motion_Die);
        public const string Motion_Idle = nameof(Motion_Idle);
    }
}
