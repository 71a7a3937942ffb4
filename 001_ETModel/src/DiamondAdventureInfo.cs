namespace ETModel
{
    /// <summary>
    /// Named states of a diamond adventure node besides DiamondAdventureState.
    /// </summary>
    public static class DiamondAdventureInfo
    {
        public static class StateType
        {
            // A treasure node taken: the run moves on to the next node (guessed after Complete).
            public const int Prev = 2;
        }
    }
}
