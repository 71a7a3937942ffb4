namespace ETHotfix
{
    /// <summary>
    /// A unit's attack kind: physical (Atn) or magic (Int), under the several names the files use for each; Mechanical heroes score as Atn and Mysticism as Int (HeroDataExtensions). The numbers are a guess.
    /// </summary>
    public enum AtkType
    {
        None = 0,
        Atn = 1,
        Int = 2,
        Skill = 3,
        Physics = Atn,
        Physical = Atn,
        physic = Atn,
        Mechanical = Atn,
        Magic = Int,
        Magical = Int,
        magic = Int,
        Mysticism = Int,
    }
}
