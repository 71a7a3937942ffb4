namespace ETHotfix
{
    /// <summary>
    /// Why a glory journey quick run stopped (GloryJourneyInfoExtension.QuickBattle returns 1 on too
    /// little power, 2 on a lost battle, 9 on a server fault).
    /// </summary>
    public enum EnumQuick
    {
        Default = 0,
        // Guessed, beside QuickBattle's numbers.
        ResetFail = 3,
    }
}
