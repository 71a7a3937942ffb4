namespace ETHotfix
{
    /// <summary>
    /// What a surprise bonus is counted in (ThemeComponent.TryGiveSurpriseBonus).
    /// </summary>
    public enum RedPoint
    {
        // Diamonds, as ItemConstId numbers them (a guess).
        DIAMOND = ItemConstId.Diamond,
    }
}
