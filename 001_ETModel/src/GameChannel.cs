namespace ETModel
{
    /// <summary>
    /// 渠道: where an account comes from (our own accounts are None). The numbers are a guess, in
    /// order; the server's channel (VER.Channel) is one of them.
    /// </summary>
    public enum GameChannel
    {
        None = 0,
        Ios = 1,
        APP = 2,
        JP = 3,
        KR = 4,
        QQ = 5,
        ZK = 6,
        Review = 7,
        PatagoniaReview = 8,
    }
}
