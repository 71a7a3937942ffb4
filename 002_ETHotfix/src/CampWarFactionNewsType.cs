namespace ETHotfix
{
    /// <summary>
    /// Int codes 1 to 5 for faction news: leader election, transfer and impeachment, and deputy
    /// appointment or dismissal.
    /// </summary>
    public static class CampWarFactionNewsType
    {
        public const int ElectionLeader = 1;
        public const int TransferLeader = 2;
        public const int AppointDeputy = 3;
        public const int DismissDeputy = 4;
        public const int ImpeachLeader = 5;
    }
}
