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

        // The keys below are guessed.

        /// <summary>
        /// 累计现金充值: the cash the role paid (ChargeComponentSystem.RecordRealCharged adds each
        /// paid price), vouchers left out.
        /// </summary>
        public long RealCharged
        {
            get { return GetLong("real"); }
            set { SetLong("real", value); }
        }

        /// <summary>
        /// VIP等级 and its exp.
        /// </summary>
        public int Level
        {
            get { return GetInt("lv"); }
            set { SetInt("lv", value); }
        }

        public int Exp
        {
            get { return GetInt("exp"); }
            set { SetInt("exp", value); }
        }

        /// <summary>
        /// How many times vouchers were spent.
        /// </summary>
        public int VoucherTimes
        {
            get { return GetInt("vt"); }
            set { SetInt("vt", value); }
        }

        /// <summary>
        /// 累计游戏内充值: the total charged in game (paid orders).
        /// </summary>
        public long TotalGameCharged
        {
            get { return GetLong("gtotal"); }
            set { SetLong("gtotal", value); }
        }

        /// <summary>
        /// 月卡/季卡到期时间, in seconds (0: none).
        /// </summary>
        public long MonthCardDeadLine
        {
            get { return GetLong("mcd"); }
            set { SetLong("mcd", value); }
        }

        public long SeasonCardDeadLine
        {
            get { return GetLong("scd"); }
            set { SetLong("scd", value); }
        }

        /// <summary>
        /// 通用战卡到期时间 under the card's deadline key (-1: permanent, 0: none).
        /// </summary>
        public long GetFeatureCardDeadLine(string key)
        {
            return GetLong("fcd_" + key);
        }

        public void SetFeatureCardDeadline(string key, long deadLine)
        {
            SetLong("fcd_" + key, deadLine);
        }
    }
}
