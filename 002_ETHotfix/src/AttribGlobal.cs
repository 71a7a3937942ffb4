namespace ETHotfix
{
    /// <summary>
    /// Kinds of a team's global attribute groups (AttrType.BuildKey's kind: collections, steles, drones, zodiac...). The numbers are a guess, in order.
    /// </summary>
    public enum AttribGlobal
    {
        UnitBase = 1,
        Collection = 2,
        CollectionStele = 3,
        Drone = 4,
        EngineTalent = 5,
        FishingRodStar = 6,
        HeroSpirit = 7,
        OriginAltar = 8,
        Shape = 9,
        ShapeFetter = 10,
        ThroneFetter = 11,
        Zodiac = 12,
    }
}
