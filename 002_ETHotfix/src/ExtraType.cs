namespace ETHotfix
{
    /// <summary>
    /// Cultivate sub types (the argument of extra message 11) the GM pages send after changing a
    /// cultivate source.
    /// </summary>
    public enum ExtraType
    {
        // WorldTree and TitleLevel carry the numbers CMD_WORLD_TREE_UP and CMD_TITLE_BONUS send; Fishing
        // and EngramForge are the fishing level/rod and the engram items' sub types (PlayerPassiveID).
        WorldTree = 38,
        TitleLevel = 45,
        Fishing = (int)PlayerPassiveID.Fishing,
        EngramForge = (int)PlayerPassiveID.EngramForgeItems,
    }
}
