namespace ETHotfix
{
    /// <summary>
    /// 换人方式
    /// </summary>
    public enum SwitchUnitType
    {
        None,
        /// <summary>
        /// 增援
        /// </summary>
        Reinforcements,
    }
}
