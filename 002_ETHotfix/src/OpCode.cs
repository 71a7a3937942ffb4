/*
 * Gives names to message ids taken from MSGID, the push ids, and IMSGID, the inner server command
 * ids.
 */
namespace ETHotfix
{
    /// <summary>
    /// Message and inner command ids by name.
    /// </summary>
    public static class OpCode
    {
        public const ushort ADMIN_OPER = IMSGID.CMD_M2A_ADMIN_OPER;
        public const ushort CMD_A2M_LOAD_DIST_ALIAS = IMSGID.CMD_A2M_LOAD_DIST_ALIAS;
        /// <summary>
        /// The four dist alias names map to separate push ids for add, delete, clear and load.
        /// </summary>
        public const ushort ADMIN_ADD_DIST_ALIAS = MSGID.MSG_PUSH_DIST_ALIAS_ADD;
        public const ushort ADMIN_DEL_DIST_ALIAS = MSGID.MSG_PUSH_DIST_ALIAS_DEL;
        public const ushort ADMIN_CLEAR_DIST_ALIAS = MSGID.MSG_PUSH_DIST_ALIAS_CLEAR;
        public const ushort ADMIN_LOAD_DIST_ALIAS = MSGID.MSG_PUSH_DIST_ALIAS_LOAD;
        public const ushort MailDeleted = MSGID.MSG_PUSH_MAIL_DELETED;
        public const ushort BossIncrease = IMSGID.MSG_G2CS_ZONE_DAILYBOSS_ADD_DAMAGE;
    }
}
