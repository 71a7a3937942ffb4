namespace ETHotfix
{
    /// <summary>
    /// The castle's extra messages (Player.AddExtraMessage with the castle's IID).
    /// </summary>
    public static class CastleNotifyType
    {
        // Guessed from the callers: the castle level-up (PlayerExtension) sends 30 with the castle's IID.
        public const int Level = 30;
    }
}
