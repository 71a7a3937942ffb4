namespace ETModel
{
    /// <summary>
    /// 抽卡记录: the role's draw records (counts and guarantees of its draws).
    /// </summary>
    public partial class DrawInfo : IRoleObject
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

        // The keys below are guessed.

        // 普通抽卡总次数
        public int TotalNormalTimes
        {
            get { return GetInt("tnt", 0); }
            set { SetInt("tnt", value); }
        }

        // 种族抽卡总次数
        public int TotalRaceTimes
        {
            get { return GetInt("trt", 0); }
            set { SetInt("trt", value); }
        }

        // 许愿紫卡的加成概率
        public int DrawWishPurpleProp
        {
            get { return GetInt("wpp", 0); }
            set { SetInt("wpp", value); }
        }

        // 暗影种族材料保底是否已触发
        public bool GuardDimmingRaceMat
        {
            get { return GetBoolean("gdm", false); }
            set { SetBoolean("gdm", value); }
        }

        // 暗影种族保底次数
        public int GuardDimmingRaceTimes
        {
            get { return GetInt("gdt", 0); }
            set { SetInt("gdt", value); }
        }

        // 形态抽取积分
        public int ShapeScore
        {
            get { return GetInt("ss", 0); }
            set { SetInt("ss", value); }
        }

        // 友情抽卡保底次数
        public int GuardFriendTimes
        {
            get { return GetInt("gft", 0); }
            set { SetInt("gft", value); }
        }

        // 友情抽卡总次数
        public int TotalFriendTimes
        {
            get { return GetInt("tft", 0); }
            set { SetInt("tft", value); }
        }

        // 累抽积分（满1000可积分抽卡）
        public int AccuScore
        {
            get { return GetInt("as", 0); }
            set { SetInt("as", value); }
        }

        // 宝箱随机记录（键为随机记录ID）
        public DData BoxRandomRecord
        {
            get { return GetData("brr"); }
            set { SetData("brr", value); }
        }

        // 许愿卡（键为种族，值为单位ID列表）
        public DData DrawWishs
        {
            get { return GetData("dw"); }
            set { SetData("dw", value); }
        }

        /// <summary>
        /// The wished units of the race, or null.
        /// </summary>
        public int[] GetRaceWishs(int race)
        {
            return this.DrawWishs?.QueryIntArray(race.ToString(), false);
        }
    }
}
