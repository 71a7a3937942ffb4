namespace ETHotfix
{
    /// <summary>
    /// Named team slots (TeamData.GetUnitBySlot takes the slot number).
    /// </summary>
    public static class UnitSlot
    {
        // Guessed: two of the part slots TeamData.GetUnitPartList reads (301, 302, 304).
        public const int ArmorPlace = 301;
        public const int BulletPlace = 302;
    }
}
