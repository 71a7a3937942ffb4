namespace ETHotfix
{
    /// <summary>
    /// Named numbers the castle engine commands send: the cultivate sub types
    /// (ExtraMessageType.Cultivate's argument) of the engine and its talents.
    /// </summary>
    public static class SmartEnum
    {
        public enum Cultivate
        {
            // 27: the engine's attributes, as repair_data sends after RefreshEngineAttr.
            堡垒 = 27,
            // Guessed, clear of the numbered sub types.
            堡垒天赋 = 53,
        }
    }
}
