namespace ETHotfix
{
    /// <summary>
    /// Unit prices of the training camp's draws: one low draw costs CastleTrainCampLow training
    /// score, one high draw CastleTrainCampHight training material.
    /// </summary>
    public static class CatalogConsts
    {
        // Guessed (no file or config data shows the prices).
        public const int CastleTrainCampLow = 10;
        public const int CastleTrainCampHight = 10;
    }
}
