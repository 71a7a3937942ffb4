namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Player.AddExtraMessage) named by their subsystem.
    /// </summary>
    public static class ExtraMessageType
    {
        // Cultivate is 11 as the numbered cultivate calls send (11, sub type); RefreshCultivateInfo, sent with a
        // CultivateType, is taken for the same message; Unit is 30 as the numbered unit refresh (30, unit IID). The rest are guessed.
        public const int Cultivate = 11;
        public const int Equip = 121;
        // A hero's holy items changed (sent with the hero's unit id); guessed after Equip.
        public const int Holy = 123;
        public const int PlayerProfile = 122;
        public const int RefreshCultivateInfo = 11;
        public const int Unit = 30;
    }
}
