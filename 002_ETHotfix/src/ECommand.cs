namespace ETHotfix
{
    /// <summary>
    /// The inner commands the web admin sends: an admin operation answered (AdminOper) or not
    /// (AdminOperPost), and the battle servers' priorities.
    /// </summary>
    public static class ECommand
    {
        public const ushort AdminOper = IMSGID.CMD_M2A_ADMIN_OPER;
        public const ushort AdminOperPost = IMSGID.MSG_M2A_ADMIN_OPER;
        public const ushort SetBattlePriority = IMSGID.CMD_M2B_SET_BATTLE_PRIORITY;
        public const ushort SetBattlePriorityAging = IMSGID.CMD_M2B_SET_BATTLE_PRIORITY_AGING;
    }
}
