namespace ETHotfix
{
    /// <summary>
    /// Unlock ids (UnlockConfig) of the collection systems CollageHelper unlocks. The numbers are
    /// guessed.
    /// </summary>
    public enum SystemUnlock
    {
        RedNote = 201,
        StarRestore = 202,
        RedLapisNumber = 203,
    }
}
