namespace ETHotfix
{
    /// <summary>
    /// Zero, Normal, is the default event.
    /// </summary>
    public enum DiceMapMatchEventType
    {
        //获得 复生火柴
        Normal = 0,
        //结算 高额奖励（异变，机关炸弹）
        Bomb = 1,
        //攻占积分
        Occupation = 2,
    }
}
