namespace ETModel
{
    /// <summary>
    /// 日常数据: the role's daily data (the role's day count and what is counted per day).
    /// </summary>
    public class DailyData : IRoleObject
    {
        public override string DataKey
        {
            get { return "daily"; }
        }

        public DailyData(DDomain domain, DData db) : base(domain, db, true, true) { }

        //当前天数
        public int Day
        {
            get { return GetInt("day", 0); }
            set { SetInt("day", value); }
        }

        //开服天数
        public int ServerDay
        {
            get { return GetInt("serverDay", 0); }
            set { SetInt("serverDay", value); }
        }

        // The keys below are guessed.

        //今日活跃度
        public int Active
        {
            get { return GetInt("active", 0); }
            set { SetInt("active", value); }
        }

        //今日充值 and 今日游戏内充值
        public int Charge
        {
            get { return GetInt("charge", 0); }
            set { SetInt("charge", value); }
        }

        public int GameCharge
        {
            get { return GetInt("gcharge", 0); }
            set { SetInt("gcharge", value); }
        }

        //今日充值加成2 (the charge buff 2 state of the day)
        public DData ChargeBuff2Data
        {
            get { return GetData("cb2"); }
            set { Set("cb2", value); }
        }
    }
}
