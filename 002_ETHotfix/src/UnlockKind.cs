namespace ETHotfix
{
    /// <summary>
    /// Unlock kinds (UnlockConfig Type) the code names.
    /// </summary>
    public static class UnlockKind
    {
        // The numbers are guessed (the first commit brings no UnlockConfig data).
        public const int Resonance = 33;
        public const int ResonanceMax = 35;
        public const int ResonanceHoly = 20;

        /// <summary>
        /// The kind a channel unlocks in place of this one. No channel of the first commit has
        /// kinds of its own, so each kind stands for itself.
        /// </summary>
        public static int GetChannelUnlockKind(int unlockKind)
        {
            return unlockKind;
        }
    }
}
