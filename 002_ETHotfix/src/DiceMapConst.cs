namespace ETHotfix
{
    /// <summary>
    /// 骰子地图常量
    /// </summary>
    public static class DiceMapConst
    {
        /// <summary>
        /// Event ids run in blocks of this size per tile type (DiceMapMysteryType 701..706 are type 7, Mystery).
        /// </summary>
        public const int RAND_EVENT_INDEX_GAP = 100;

        /// <summary>
        /// 再来: the next roll is free (DiceMapMysteryType.Again).
        /// </summary>
        public const int AGAIN_EVENT_ID = (int)DiceMapMysteryType.Again;

        /// <summary>
        /// 无骰子消耗 (DiceMapMysteryType.NoCost).
        /// </summary>
        public const int NOCOST_EVENT_ID = (int)DiceMapMysteryType.NoCost;

        /// <summary>
        /// The match map's events are this id plus their DiceMapRandomEventType (guessed: a block of its own past the tile types).
        /// </summary>
        public const int BEGINNING_START_EVENT_ID = 2400;
    }
}
