namespace ETModel
{
    /// <summary>
    /// Order states as stored in OrderLog.State; values are persisted, so existing numbers must not
    /// change.
    /// </summary>
    public class OrderState
    {
        public const int Build = 0; //构建
        public const int Paid = 1; //已支付
    	public const int Shipped = 2; //已发货
		public const int Failed = 3; //失败
        public const int Expired = 4; //过期
        public const int Refund = 5; //退单
        public const int Consumed = 6; //消费掉
    }
}
