namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of a role's draws, skins and strengthening.
    /// </summary>
    public static class RA
    {
        // The numbers are guessed, after those of RecordKey and Env.
        public const int DrawIronManUsedCount = 1775;
        public const int DrawUnitRespectiveSsr = 1776;
        public const int IntrusiveDraw1 = 1777;
        public const int IsStrengthen = 1778;
        public const int SSSUnitCount = 1779;
        public const int ShapeDrawHasOrange = 1780;
        public const int ShapeDrawMinCount = 1781;
        public const int UnitSkinOwn = 1782;
    }
}
