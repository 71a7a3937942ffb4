namespace ETHotfix
{
    public enum DrawPropType
    {
        /// <summary>
        /// Zero means no prop type.
        /// </summary>
        None = 0,
        /// <summary>
        /// 一般
        /// </summary>
        Common = 1,
        /// <summary>
        /// 已 显示解析的奖励
        /// </summary>
        View = 2,
    }
}
