namespace ETHotfix
{
    /// <summary>
    /// 活动状态
    /// </summary>
    public enum CarnivalRoundStatus
    {
        /// <summary>
        /// Values follow declaration order from 0.
        /// </summary>
        Close,				// 程序控制关闭
        WhileOver,			// 0/0
        End,				// 9
        Missed,             // 错过
    }
}
