/*
 * Names each kind of horn by a fixed number, with None as 0, the value an unset field holds.
 */
namespace ETModel
{
    /// <summary>
    /// Kind of a horn (a broadcast to a server or a zone).
    /// </summary>
    public enum HornType
    {
        // The numbers are guessed.
        None = 0,
        /// <summary>
        /// Members after None run in name order as text, so ZoneDan5 follows ZoneDan20; a value's
        /// meaning rests on its number, so renumbering changes values already made.
        /// </summary>
        DrawPurple = 1,
        CampWarOccupy = 2,
        CastlePeak = 3,
        CastleTrainCampDrawHight = 4,
        CastleTrainCampDrawLow = 5,
        DrawRelic = 6,
        DrawSelfPurple = 7,
        HeroAwaken = 8,
        HeroGrow = 9,
        IceSnowDraw = 10,
        Notice = 11,
        PowerDist = 12,
        PowerZone = 13,
        RallyMatchChallenger = 14,
        RallyMatchReplace = 15,
        RandomBox = 16,
        RemnantDraw = 17,
        ShapeDraw = 18,
        ShapeStar = 19,
        SoulStone = 20,
        SpiritDraw = 21,
        SpringOutingDraw = 22,
        ThemeDraw = 23,
        ThemeWheelDraw = 24,
        ThroneStar = 25,
        TohnePass = 26,
        TowerLevel = 27,
        ZoneDan10 = 28,
        ZoneDan15 = 29,
        ZoneDan20 = 30,
        ZoneDan5 = 31,
    }
}
