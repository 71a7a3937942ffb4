namespace ETHotfix
{
    /// <summary>
    /// Unlock config ids (Role.IsUnlock) of the secret map.
    /// </summary>
    public static class FuncOpenLimit
    {
        // Guessed from the callers, after UnLockType's.
        public const int SecretMap = 64;
    }
}
