/*
 * Holds the role's draw counters, guarantees, scores, wish lists and claimed-box flags in its own
 * data bag under the key draw. Each int or bool property reads its own short key and falls back to
 * 0 or false when the key is unset, so a new role starts with every counter at zero. The three
 * sets of box flags each go through a shared static FragmentValue, indexed by config id.
 * GetRaceWishs reads one race's unit list out of the wish bag.
 */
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
            // Reads 0 until the first set, like every counter in this class.
            get { return GetInt("gwt", 0); }
            set { SetInt("gwt", value); }
        }

        // The keys below are guessed.

        // 普通抽卡总次数
        public int TotalNormalTimes
        {
            // TotalNormalTimes and TotalNormalDrawTimes sit under separate keys, so writing one
            // leaves the other as it was.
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
            // A bool flag that reads false until set; GuardDimmingRaceTimes beside it is a
            // separate int under its own key.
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
            // Each entry is keyed by the race number as text, which is the form GetRaceWishs looks
            // up.
            get { return GetData("dw"); }
            set { SetData("dw", value); }
        }

        // The keys below (p1 to p18 and the flags' 0a to 0c) are guessed, after the p37 DrawInfoExtension reads.

        // 普通抽卡保底计数
        public int GuardNormalTimes
        {
            // The p-numbered keys must stay distinct within this bag; giving another property the
            // key p1 as well would make both read and write one shared value.
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        // 种族抽卡保底计数
        public int GuardRaceTimes
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        // 暗影魂石保底计数
        public int GuardDimmingStoneTimes
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        // 暗影保底计数
        public int DimmingNormalTimes
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        // SSS橙卡保底计数
        public int OrangeSSSNormalTimes
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        // 积分抽卡SS保底计数
        public int GuardScoreSSTimes
        {
            get { return GetInt("p6", 0); }
            set { SetInt("p6", value); }
        }

        // 积分抽卡SSS保底计数
        public int GuardScoreSSSTimes
        {
            get { return GetInt("p7", 0); }
            set { SetInt("p7", value); }
        }

        // 普通抽卡累计次数
        public int TotalNormalDrawTimes
        {
            // Nothing here ties p8 to p9 and p10; any relation between these totals is kept only
            // by the code that sets them.
            get { return GetInt("p8", 0); }
            set { SetInt("p8", value); }
        }

        // 钻石普通抽卡累计次数
        public int TotalNormalDiamondTimes
        {
            get { return GetInt("p9", 0); }
            set { SetInt("p9", value); }
        }

        // 抽卡券普通抽卡累计次数
        public int TotalNormalTokenTimes
        {
            get { return GetInt("p10", 0); }
            set { SetInt("p10", value); }
        }

        // 十连四橙的随机触发次数
        public int TenDrawFourOrangeRandomTimes
        {
            get { return GetInt("p11", 0); }
            set { SetInt("p11", value); }
        }

        // 十连四橙已触发次数
        public int TenDrawFourOrangeTotalTimes
        {
            get { return GetInt("p12", 0); }
            set { SetInt("p12", value); }
        }

        // 钻石主题抽卡次数
        public int DiamondDrawTimes
        {
            get { return GetInt("p13", 0); }
            set { SetInt("p13", value); }
        }

        // 钻石主题抽卡总次数
        public int DiamondTotalTimes
        {
            get { return GetInt("p14", 0); }
            set { SetInt("p14", value); }
        }

        // 钻石主题抽卡下次保底次数
        public int DiamondNextGuardTimes
        {
            get { return GetInt("p15", 0); }
            set { SetInt("p15", value); }
        }

        // 已用抽卡积分
        public int UseDrawScore
        {
            get { return GetInt("p16", 0); }
            set { SetInt("p16", value); }
        }

        // 遗迹积分
        public int RemnantScore
        {
            get { return GetInt("p17", 0); }
            set { SetInt("p17", value); }
        }

        // 晶核招募次数
        public int AccuRace
        {
            get { return GetInt("p18", 0); }
            set { SetInt("p18", value); }
        }

        // 抽卡积分宝箱已领取（按配置ID）
        private static readonly FragmentValue s_DrawScoreBoxFlags = new FragmentValue("0a", 1);

        /// <summary>
        /// A box counts as claimed when the stored value for its id is above zero; after
        /// SetDrawScoreBoxFlag(5) stores 1, CheckDrawScoreBoxFlag(5) returns true.
        /// </summary>
        public bool CheckDrawScoreBoxFlag(int id)
        {
            return s_DrawScoreBoxFlags.Get(this, id) > 0;
        }

        public void SetDrawScoreBoxFlag(int id)
        {
            s_DrawScoreBoxFlags.Set(this, id, 1);
        }

        /// <summary>
        /// Clears every draw score box flag at once through the shared FragmentValue; the remnant
        /// and shape flags are kept under other keys and are untouched.
        /// </summary>
        public void ClearDrawScoreBoxFlag()
        {
            s_DrawScoreBoxFlags.Clear(this);
        }

        // 遗迹宝箱已领取（按配置ID）
        private static readonly FragmentValue s_RemnantBoxFlags = new FragmentValue("0b", 1);

        /// <summary>
        /// Same rule as the draw score boxes: a value above zero means the remnant box with that id
        /// was claimed.
        /// </summary>
        public bool CheckRemnantBoxFlag(int id)
        {
            return s_RemnantBoxFlags.Get(this, id) > 0;
        }

        public void SetRemnantBoxFlag(int id)
        {
            s_RemnantBoxFlags.Set(this, id, 1);
        }

        /// <summary>
        /// Clears only the remnant box flags, not the draw score or shape ones.
        /// </summary>
        public void ClearRemnantBoxFlag()
        {
            s_RemnantBoxFlags.Clear(this);
        }

        // 方舟宝箱已领取（按配置ID）
        private static readonly FragmentValue s_ShapeBoxFlags = new FragmentValue("0c", 1);

        /// <summary>
        /// Shape box flags follow the same rule, above zero meaning claimed, under their own key.
        /// </summary>
        public bool CheckShapeBoxFlag(int id)
        {
            return s_ShapeBoxFlags.Get(this, id) > 0;
        }

        public void SetShapeBoxFlag(int id)
        {
            s_ShapeBoxFlags.Set(this, id, 1);
        }

        public void ClearShapeBoxFlag()
        {
            s_ShapeBoxFlags.Clear(this);
        }

        /// <summary>
        /// The wished units of the race, or null.
        /// </summary>
        public int[] GetRaceWishs(int race)
        {
            // The null-conditional gives null when the wish bag itself is null; for race 3 the
            // lookup key is "3".
            return this.DrawWishs?.QueryIntArray(race.ToString(), false);
        }
    }
}
