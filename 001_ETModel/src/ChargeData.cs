namespace ETModel
{
    /// <summary>
    /// 充值数据: what the role holds from charging (its voucher balance and the total it charged).
    /// Only what the config rows read now; ChargeComponentSystem fills it from paid orders.
    /// </summary>
    public class ChargeData : IRoleObject
    {
        public override string DataKey
        {
            get { return "charge"; }
        }

        public ChargeData(DDomain domain, DData db) : base(domain, db, true, true) { }

        /// <summary>
        /// 代金券: the voucher balance (RoleExtension.AddVoucher/CostVoucher).
        /// </summary>
        public long Voucher
        {
            get { return GetLong("voucher"); }
            set { SetLong("voucher", value); }
        }

        /// <summary>
        /// 累计充值: the total the role charged.
        /// </summary>
        public long TotalCharged
        {
            get { return GetLong("total"); }
            set { SetLong("total", value); }
        }
    }
}
