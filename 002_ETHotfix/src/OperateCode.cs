namespace ETHotfix
{
    /// <summary>
    /// The commands' message ids under the names the job trial, item and Kuroshio commands use; each
    /// points at its number in MSGID.
    /// </summary>
    public static class OperateCode
    {
        public const ushort JobTrialStartBattle = MSGID.CMD_JOBTRIAL_START_BATTLE;
        public const ushort JobTrialBattleJump = MSGID.CMD_JOBTRIAL_BATTLE_JUMP;
        public const ushort JobTrialBatterOver = MSGID.CMD_JOBTRIAL_BATTLE_OVER;
        public const ushort JobTrialBox = MSGID.CMD_JOBTRIAL_BOX;
        public const ushort JobTrialStartBattleAuto = MSGID.CMD_JOBTRIAL_START_BATTLE_AUTO;
        public const ushort JobTrialFree = MSGID.CMD_JOBTRIAL_FREE;
        public const ushort ItemWeekCard = MSGID.ITEM_WEEK_CARD;
        public const ushort ItemStardustCompose = MSGID.ITEM_STARDUST_COMPOSE;
        public const ushort ItemAllUseBox = MSGID.ITEM_ALL_USE_BOX;
        public const ushort ItemAllUseUnit = MSGID.ITEM_ALL_USE_UNIT;
        public const ushort ItemCommonCompose = MSGID.CMD_ITEM_COMMON_COMPOSE;
        public const ushort PropSynthesis = MSGID.CMD_ITEM_PROP_SYNTHESIS;
        public const ushort ItemLimitBoxs = MSGID.CMD_ITEM_LIMIT_BOXS;
        public const ushort KuroshioStartBattle = MSGID.KUROSHIO_START_BATTLE;
    }
}
