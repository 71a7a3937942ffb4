namespace ETModel
{
    /// <summary>
    /// 英魂: the role's hero spirit plans (the plan in use and each plan's data), the best achievement, and when the spirits and each chapter were last reset.
    /// </summary>
    public class HeroSpiritInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return RedisConst.KEY_USER_HEROSPIRITINFO; }
        }

        public HeroSpiritInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public int Plan
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public DData PlanData
        {
            get { return GetData("p2"); }
            set { SetData("p2", value); }
        }

        public int MaxAchieve
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        public int ResetTime
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        //章节重置时间: 章节为键
        public int GetChapterResetTime(int chapter)
        {
            return GetData("p5")?.QueryInt(chapter.ToString()) ?? 0;
        }

        public void SetChapterResetTime(int chapter, int time)
        {
            DData times = GetData("p5") ?? new DData();
            times.Set(chapter.ToString(), time);
            SetData("p5", times);
        }
    }
}
