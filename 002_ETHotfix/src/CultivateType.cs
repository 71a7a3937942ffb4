namespace ETHotfix
{
    /// <summary>
    /// Cultivate sub types (ExtraMessageType.RefreshCultivateInfo's argument) named by what they refresh.
    /// </summary>
    public enum CultivateType
    {
        // The drones' refresh: 44, as the REPL's drone reset sends it (4 * 10 + 4).
        DroneValue = 44,
    }
}
