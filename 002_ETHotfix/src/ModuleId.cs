namespace ETHotfix
{
    /// <summary>
    /// The features whose unlock (UnlockConfig id, Role.IsUnlock) gates an attribute source.
    /// </summary>
    public enum ModuleId
    {
        // ShapeFactory, Collection, Fishing and Figure as PlayerExtension.BuildTeamData checks them
        // (ArtisanLevel, CollectValue, the fishing rod, TitleLevel); the others are guessed.
        ShapeFactory = 6,
        Collection = 7,
        Fishing = 146,
        Figure = 149,
        Zodiac = 150,
        Picture = 151,
        CollectionStele = 152,
        ResearchInstitute = 153,
        // The engram forge's unlock (its commands' check), guessed after the others.
        EngramForge = 154,
    }
}
