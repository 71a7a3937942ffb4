namespace ETHotfix
{
    /// <summary>
    /// Int codes 1 to 11 naming which part of camp war state a push reports as changed: map, honor,
    /// focus, announcement, post, self, faction news and orders, auction lots, auction self and
    /// entry notice.
    /// </summary>
    public static class CampWarPushType
    {
        public const int MapChanged = 1;
        public const int HonorChanged = 2;
        public const int FocusChanged = 3;
        public const int AnnouncementChanged = 4;
        public const int PostChanged = 5;
        public const int SelfChanged = 6;
        public const int FactionNewsChanged = 7;
        public const int FactionOrderChanged = 8;
        public const int AuctionLotChanged = 9;
        public const int AuctionSelfChanged = 10;
        public const int EntryNoticeChanged = 11;
    }
}
