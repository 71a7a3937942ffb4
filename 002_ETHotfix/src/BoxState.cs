namespace ETHotfix
{
    public enum BoxState
    {
        /// <summary>
        /// Zero is the default, so a fresh box reads as closed.
        /// </summary>
        Close = 0,  //未打开
        Open = 1,   //已打开
        Received = 2,   //已领取
    }
}
