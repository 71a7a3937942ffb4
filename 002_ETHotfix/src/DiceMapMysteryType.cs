namespace ETHotfix
{
    public enum DiceMapMysteryType
    {
        /// <summary>
        /// The real types start at 701; zero means no mystery effect.
        /// </summary>
        None = 0,
        /// <summary>
        /// 奖励（Param2 Param3 领取对应数量道具）
        /// </summary>
        Reward = 701,
        /// <summary>
        /// 再来（额外抽取一次）
        /// </summary>
        Again = 702,
        /// <summary>
        /// 再来（Param2 次）
        /// </summary>
        MoreRoll = 703,
        /// <summary>
        /// 再来（无骰子消耗，奖励不参与其他奖励）
        /// </summary>
        NoCost = 704,
        /// <summary>
        /// 事件转向（随机到 迷雾森林事件中一个的机制）
        /// </summary>
        ToEvent = 705,
        /// <summary>
        /// 钻石（Param2 Param3 领取对应数量钻石）
        /// </summary>
        Diamond = 706,
    }
}
