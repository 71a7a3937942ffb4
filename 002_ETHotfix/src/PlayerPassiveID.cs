namespace ETHotfix
{
    /// <summary>
    /// Cultivate sub types (ExtraMessageType.Cultivate's argument) of the fishing and engram forge
    /// attribute sources: the fish caught, the fishing level, the rod, the equipped engram items.
    /// </summary>
    public enum PlayerPassiveID
    {
        // Guessed from the callers, clear of the numbered cultivate sub types and SVRAttrType's.
        Fish = 60,
        Fishing = 61,
        FishingRod = 62,
        EngramForgeItems = 63,
    }
}
