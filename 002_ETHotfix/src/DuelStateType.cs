namespace ETHotfix
{
    /// <summary>
    /// 决斗格挡状态枚举
    /// </summary>
    public enum DuelStateType
    {
        /// <summary>
        /// Zero is the default, so a player with no setting accepts duels from everyone.
        /// </summary>
        All = 0,
        /// <summary>
        /// 拒绝所有人
        /// </summary>
        Off = 1,
        /// <summary>
        /// 允许好友
        /// </summary>
        Friend = 2,
        /// <summary>
        /// 好友和战盟成员
        /// </summary>
        FriendAndLegion=3,
    }
}
