namespace ETHotfix
{
    /// <summary>
    /// Zero is the error value, so an unset tile is never taken for a real one.
    /// </summary>
    public enum DiceMapNodeType
    {
        /// <summary>
        /// 错误
        /// </summary>
        None = 0,

        //--------------------------------------------------------------------------------
        //预留格子
        /// <summary>
        /// 起点
        /// </summary>
        Start = 1,
        /// <summary>
        /// 祝福
        /// </summary>
        Exp = 2,
        /// <summary>
        /// 宝箱
        /// </summary>
        Coin = 3,
        /// <summary>
        /// 宝箱, 可能会更改表现
        /// </summary>
        Box = 4,
        /// <summary>
        /// 兵营
        /// </summary>
        Barracks = 5,
        /// <summary>
        /// 矿场
        /// </summary>
        Mine = 6,
        /// <summary>
        /// 神秘
        /// </summary>
        Mystery = 7,
        //--------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------
        //系统功能格子
        /// <summary>
        /// 圣物 法阵
        /// </summary>
        Turntable = 8,
        /// <summary>
        /// 胜负
        /// </summary>
        Pvp = 9,
        /// <summary>
        /// 商店
        /// </summary>
        Shop = 10,
        /// <summary>
        /// 扫荡
        /// </summary>
        Rush = 11,
        /// <summary>
        /// 图鉴(放弃)
        /// </summary>
        Collect = 12,

        //随机格子
        /// <summary>
        /// 随机
        /// </summary>
        RandomGo = 13,
        //--------------------------------------------------------------------------------


        //--------------------------------------------------------------------------------
        //消耗型宝箱
        /// <summary>
        /// 钻石宝箱
        /// </summary>
        Diamond = 14,
        /// <summary>
        /// 神秘宝箱
        /// </summary>
        Treasure = 15,
        //--------------------------------------------------------------------------------


        //--------------------------------------------------------------------------------
        //火柴盒
        /// <summary>
        /// 火柴盒
        /// </summary>
        Match = 16,
        /// <summary>
        /// 火柴盒 但结算会得到额外奖励 [异变产生]
        /// </summary>
        MatchBroken = 17,
        /// <summary>
        /// 路障投放点
        /// </summary>
        GuardenSite = 18,
        /// <summary>
        /// 路障投放点投放对应地雷
        /// </summary>
        Guarden = 19,
        //火柴盒（内部抽取不做统一抽取逻辑）
        /// <summary>
        /// 类型火柴盒钻石
        /// </summary>
        Match_Diamond = 20,
        /// <summary>
        /// 类型火柴盒金币
        /// </summary>
        Match_Gold = 21,
        /// <summary>
        /// 类型火柴盒纹章
        /// </summary>
        Match_Emblem = 22,
        /// <summary>
        /// 异常火柴盒 轰炸村落
        /// </summary>
        MatchBroken_Guarden = 23,
        //火柴盒掉落道具（末端不再触发）
        /// <summary>
        /// 内部抽取火柴盒结果钻石物品
        /// </summary>
        Match_DiamondItem = 90,
        /// <summary>
        /// 内部抽取火柴盒结果金币物品
        /// </summary>
        Match_GoldItem = 91,
        /// <summary>
        /// 内部抽取火柴盒结果纹章物品
        /// </summary>
        Match_EmblemItem = 92,
        /// <summary>
        /// 异常-
        /// </summary>
        MatchBroken_GuardenItem = 93,
        /// <summary>
        /// 异常-
        /// </summary>
        MatchBroken_GuardenItem2 = 94,
        //--------------------------------------------------------------------------------

        /// <summary>
        /// 随机
        /// </summary>
        Random = 99,
    }
}
