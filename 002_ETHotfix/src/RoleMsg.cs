namespace ETHotfix
{
    /// <summary>
    /// The role commands' message ids under the ID_ names some commands use; each points at its
    /// number in MSGID.
    /// </summary>
    public static class RoleMsg
    {
        public const ushort ID_SET_QUICK_UP_LIKE = MSGID.CMD_SET_QUICK_UP_LIKE;
    }
}
