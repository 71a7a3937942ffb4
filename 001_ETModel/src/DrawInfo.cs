namespace ETModel
{
    /// <summary>
    /// 抽卡记录: the role's draw records (counts and guarantees of its draws).
    /// </summary>
    public class DrawInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return "draw"; }
        }

        public DrawInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        //守护许愿次数
        public int GuardWishTimes
        {
            get { return GetInt("gwt", 0); }
            set { SetInt("gwt", value); }
        }
    }
}
