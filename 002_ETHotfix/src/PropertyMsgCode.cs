namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) of the team equipment swaps.
    /// </summary>
    public static class PropertyMsgCode
    {
        // A hero's data changed (with its IID): the unit refresh.
        public const int MessageCode_UpdateHero = ExtraMessageType.Unit;
    }
}
