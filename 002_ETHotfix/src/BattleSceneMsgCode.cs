namespace ETHotfix
{
    /// <summary>
    /// The inner messages the battle server sends back to the game servers.
    /// </summary>
    public enum BattleSceneMsgCode
    {
        // 战斗校验结果: the game server's MSG_B2G_BATTLE_CHECK (7009) takes it.
        BattleCheck = 7009,
    }
}
