namespace ETModel
{
    /// <summary>
    /// Unlock ids (UnlockConfig, Role.IsUnlock) the battle fields name: the battle skips.
    /// </summary>
    public static class UnLockNameType
    {
        // Both numbers are guessed, clear of the unlock ids the other callers name.
        // 主线跳过战斗
        public const int SagaRoleRule = 160;
        // 秘境跳过战斗
        public const int SecretMapJump = 161;
    }
}
