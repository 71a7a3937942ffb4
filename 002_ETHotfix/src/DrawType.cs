namespace ETHotfix
{
    public enum DrawType
    {
        /// <summary>
        /// Zero means no draw type; Normal (4) is the default, not the lowest value.
        /// </summary>
        None = 0,
        /// <summary>
        /// 初号机刮卡
        /// </summary>
        Race = 1,
        /// <summary>
        /// 英雄问答
        /// </summary>
        Friend = 2,
        /// <summary>
        /// 英雄刮卡(火麒麟活动)
        /// </summary>
        Theme = 3,
        /// <summary>
        /// 初号机刮卡(默认)
        /// </summary>
        Normal = 4,
        /// <summary>
        /// 积分刮卡
        /// </summary>
        Score = 5
    }
}
