namespace ETHotfix
{
    /// <summary>
    /// The group a battle record is filed under: one per level of a chapter, one per floor of a
    /// race's tower. The numbering (1000 levels per chapter or race) is a guess.
    /// </summary>
    public static class BattleRecordGroup
    {
        public static int GetNormal(int chapter, int level)
        {
            return chapter * 1000 + level;
        }

        public static int GetRaceTower(int race, int level)
        {
            return race * 1000 + level;
        }
    }
}
