namespace ETHotfix
{
    /// <summary>
    /// Inner messages between game servers named by the battle records (see IMSGID for the others).
    /// </summary>
    public enum MessageId : ushort
    {
        // 跨服查询战报: number guessed, after IMSGID's game-to-game messages (7001-7044).
        CMD_G2G_QUERY_BATTLE_RECORD = 7045,
    }
}
