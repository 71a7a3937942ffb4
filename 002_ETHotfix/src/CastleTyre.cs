namespace ETHotfix
{
    public enum CastleTyre
    {
        /// <summary>
        /// Value 1 is unused.
        /// </summary>
        Default = 0,
        Gear = 2,           //齿轮
        Tricycle = 3,       //三轮
        Fivetrack = 4,      //五轨
        Threetrack = 5,     //三轨
        Ejector = 6,        //弹射器
    }
}
