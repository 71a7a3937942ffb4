namespace ETHotfix
{
    /// <summary>
    /// Cultivate sub types (ExtraMessageType.Cultivate's argument) of the engram forge's attributes:
    /// the equipped designs and the custom talents.
    /// </summary>
    public enum SVRAttrType
    {
        // Guessed from the callers, clear of the numbered cultivate sub types (28, 39, 44, 51).
        ENGRAM_DESIGN = 64,
        ENGRAM_TALENT = 65,
    }
}
