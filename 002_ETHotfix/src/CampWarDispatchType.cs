namespace ETHotfix
{
    /// <summary>
    /// Int codes for a dispatch: Move is 1, Guard is 2; 0 has no name.
    /// </summary>
    public static class CampWarDispatchType
    {
        public const int Move = 1;
        public const int Guard = 2;
    }
}
