namespace ETHotfix
{
    /// <summary>
    /// 普通伤害计算方式
    /// </summary>
    public static class DamageCalType
    {
        //默认
        public const int None = 0;
        //忽略防御
        public const int IgnoreDef = 1;
    }
}
