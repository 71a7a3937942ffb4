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
    }
}
