namespace ETHotfix
{
    /// <summary>
    /// The role commands' message ids under the ID_ names some commands use; each points at its
    /// number in MSGID.
    /// </summary>
    public static class RoleMsg
    {
        public const ushort ID_SET_QUICK_UP_LIKE = MSGID.CMD_SET_QUICK_UP_LIKE;
        public const ushort ID_UNIT_LEVELUP = MSGID.UNIT_LEVELUP;
        public const ushort ID_UNIT_LOCK = MSGID.UNIT_LOCK;
        public const ushort ID_UNIT_QUALITY = MSGID.UNIT_QUALITY;
        public const ushort ID_UNIT_QUICK_QUALITY = MSGID.UNIT_QUICK_QUALITY;
        public const ushort ID_UNIT_REBIRTH = MSGID.UNIT_REBIRTH;
        public const ushort ID_UNIT_OTHERWORLD_LINK = MSGID.UNIT_OTHERWORLD_LINK;
        public const ushort ID_UNIT_OTHERWORLD_DISLINK = MSGID.UNIT_OTHERWORLD_DISLINK;
    }
}
