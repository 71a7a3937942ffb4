namespace ETHotfix
{
    /// <summary>
    /// The keys of a battle's record (the battle db), as the battles write them.
    /// </summary>
    public static class BattleKey
    {
        /// <summary>
        /// Whether the player's side won (BaseBattleArgs and BattleServerComponet write "iswin").
        /// </summary>
        public const string IS_WIN = "iswin";
    }
}
