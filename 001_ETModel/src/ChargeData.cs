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

        // The keys below are guessed.

        /// <summary>
        /// Bought month (1) or season (2) cards that are still running, by card type.
        /// </summary>
        private static readonly BitFlagValue s_VipBuyFlags = new BitFlagValue("0a", 1);

        /// <summary>
        /// 首充次数: how many times each charge product was bought since the first charge version.
        /// </summary>
        private static readonly FragmentValue s_FirstChargedTimes = new FragmentValue("0b", 8);

        public bool IsVipBuy(int type)
        {
            return s_VipBuyFlags.Check(this, type);
        }

        public void SetVipBuy(int type, bool isBuy)
        {
            s_VipBuyFlags.Set(this, type, isBuy);
        }

        public int GetFirstChargedTimesNew(int id)
        {
            return s_FirstChargedTimes.Get(this, id);
        }

        public void SetFirstChargedTimesNew(int id, int times)
        {
            s_FirstChargedTimes.Set(this, id, times);
        }

        public void ResetFirstChargedNew()
        {
            s_FirstChargedTimes.Clear(this);
        }

        /// <summary>
        /// The first charge version (a time) the role's first charge counts were last reset at.
        /// </summary>
        public int FirstChargeVersion
        {
            get { return GetInt("fcv"); }
            set { SetInt("fcv", value); }
        }

        /// <summary>
        /// Days in a row without a charge (ChargeData.PreUpdateDaily).
        /// </summary>
        public int NoChargeDays
        {
            get { return GetInt("ncd"); }
            set { SetInt("ncd", value); }
        }

        /// <summary>
        /// 礼包积分: what the gift pack push level reads (GiftPacksLevelConfigCategory).
        /// </summary>
        public int GiftScore
        {
            get { return GetInt("gs"); }
            set { SetInt("gs", value); }
        }

        public int GiftPopup
        {
            get { return GetInt("gp"); }
            set { SetInt("gp", value); }
        }

        public int MonthCardBuyTimes
        {
            get { return GetInt("mcb"); }
            set { SetInt("mcb", value); }
        }

        public int SeasonCardBuyTimes
        {
            get { return GetInt("scb"); }
            set { SetInt("scb", value); }
        }

        /// <summary>
        /// How many charges the role made.
        /// </summary>
        public int TotalTimes
        {
            get { return GetInt("tt"); }
            set { SetInt("tt", value); }
        }

        public long LastChargeTime
        {
            get { return GetLong("lct"); }
            set { SetLong("lct", value); }
        }

        /// <summary>
        /// The vouchers of fake (test) payments.
        /// </summary>
        public long FakeCharged
        {
            get { return GetLong("fake"); }
            set { SetLong("fake", value); }
        }
    }
}
