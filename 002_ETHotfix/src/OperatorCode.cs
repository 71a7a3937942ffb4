namespace ETHotfix
{
    /// <summary>
    /// The commands' message ids under the CMD_ names the unit, tutorial, name and gift code commands use;
    /// each points at its number in MSGID (the gift codes at USE_GIFTCODE and USE_CHANNELGIFTCODE).
    /// </summary>
    public static class OperatorCode
    {
        public const ushort CMD_UNLOCK = MSGID.UNLOCK;
        public const ushort CMD_TUTORIAL_DONE = MSGID.TUTORIAL_DONE;
        public const ushort CMD_NAME_CHANGE = MSGID.NAME_CHANGE;
        public const ushort CMD_GIFTCODE = MSGID.USE_GIFTCODE;
        public const ushort CMD_CHANNELGIFTCODE = MSGID.USE_CHANNELGIFTCODE;
        public const ushort CMD_SETFIGHTAUTO = MSGID.SETFIGHTAUTO;
        public const ushort CMD_SETFIGHTSPEED = MSGID.SETFIGHTSPEED;
        public const ushort CMD_REFRESH_ADDRESS = MSGID.REFRESH_ADDRESS;
        public const ushort CMD_ENTER_CHAPTER = MSGID.ENTER_CHAPTER;
        public const ushort CMD_TUTORIAL_DEAL = MSGID.TUTORIAL_DEAL;
        public const ushort CMD_UNIT_BAG_CAPACITY = MSGID.UNIT_BAG_CAPACITY;
        public const ushort CMD_UNIT_GET = MSGID.UNIT_GET;
        public const ushort CMD_UNIT_BIOGRAPHY = MSGID.UNIT_BIOGRAPHY;
        public const ushort CMD_UNIT_DISMISS = MSGID.UNIT_DISMISS;
        public const ushort CMD_UNIT_DISPLACE = MSGID.UNIT_DISPLACE;
        public const ushort CMD_UNIT_DRESS = MSGID.UNIT_DRESS;
        public const ushort CMD_UNIT_BUYDAILYUPGIFTPACK = MSGID.UNIT_BUYDAILYUPGIFTPACK;
        public const ushort CMD_UNIT_ATLASBONUS = MSGID.UNIT_ATLASBONUS;
        public const ushort CMD_UNIT_DRESS_CHAGNE = MSGID.CMD_UNIT_DRESS_CHAGNE;
    }
}
