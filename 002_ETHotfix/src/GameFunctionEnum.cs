namespace ETHotfix
{
    /// <summary>
    /// Unlock ids (UnlockConfig, Player.IsUnlock) by their number.
    /// </summary>
    public static class GameFunctionEnum
    {
        // 矿脉跳过战斗
        public const int FunctionEnum121 = 121;
    }
}
