namespace ETHotfix
{
    /// <summary>
    /// The area a skill covers. Single and One come first (HaloImpact: below One); ForwardArea to ForwardLandCol form one band holding ForwardSector and HalfColRect (SkillHelper2); the numbers are otherwise a guess.
    /// </summary>
    public enum SkillScope
    {
        None = 0,
        Single = 1,
        One = 2,
        Row = 3,
        HalfRow = 4,
        All = 5,
        Col = 6,
        HalfCol = 7,
        Area = 8,
        HalfArea = 9,
        AreaPoint = 10,
        OvalPoint = 11,
        BottomCol = 12,
        Card = 13,
        BEffect = 14,
        AimMore = 15,
        ForwardArea = 16,
        ForwardCol = 17,
        ForwardRect = 18,
        ForwardSector = 19,
        HalfColRect = 20,
        HalfRowRect = 21,
        ObliqueLine2X = 22,
        LandCol = 23,
        ForwardLandCol = 24,
    }
}
