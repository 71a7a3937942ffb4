namespace ETHotfix
{
    /// <summary>
    /// The reasons written beside a cost or a reward in the item log (the string argument of
    /// GiveBonus/CostItem); AsString gives the reason's name. Only the plays whose commands name it.
    /// </summary>
    public enum LogPath
    {
        DiamondAdventure,
        DiceMap,
        DiceMapEvent,
    }

    public static class LogPathExtension
    {
        public static string AsString(this LogPath self)
        {
            return self.ToString();
        }
    }
}
