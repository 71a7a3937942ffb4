namespace ETHotfix
{
    /// <summary>
    /// A player's battle against the computer with several teams a side (the challenge dungeon);
    /// its kinds say how their teams take their sides (SideAllTeam).
    /// </summary>
    public class MultiplePveBattleField : PlayerBattleField
    {
        /// <summary>
        /// The level of the enemy boss (0: none), as NormalBattleField keeps it (SkillHelper.GetSummonLv).
        /// </summary>
        public int EnemyLv { get; protected set; }
    }
}
