namespace ETHotfix
{
    /// <summary>
    /// What a self patch (GameCommand.G2C_AREA_CAMPWAR_SELF_PATCH) to one player carries. The number
    /// is guessed.
    /// </summary>
    public enum CampWarSelfPatchType
    {
        AUCTION = 1,
    }
}
