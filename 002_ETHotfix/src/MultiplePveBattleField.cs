namespace ETHotfix
{
    /// <summary>
    /// A player's battle against the computer with several teams a side (the challenge dungeon);
    /// its kinds say how their teams take their sides (SideAllTeam).
    /// </summary>
    public class MultiplePveBattleField : PlayerBattleField
    {
    }
}
