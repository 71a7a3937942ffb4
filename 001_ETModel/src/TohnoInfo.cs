namespace ETModel
{
    /// <summary>
    /// 远野之战: the role's stars of each chapter's levels (three a level), the star rewards taken
    /// and today's wipe-outs.
    /// </summary>
    public class TohnoInfo : IRoleObject
    {
        /// <summary>
        /// A chapter has 64 flags: level * 4 + star.
        /// </summary>
        private static readonly BitFlagValue s_StarFlags = new BitFlagValue("0a", 1);
        private static readonly BitFlagValue s_RewardFlags = new BitFlagValue("0b", 1);

        public override string DataKey
        {
            get { return "tohno"; }
        }

        public TohnoInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        //今日扫荡次数
        public int WipeOutCount
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public bool CheckStatBit(int chapter, int level, int star)
        {
            return s_StarFlags.Check(this, chapter * 64 + level * 4 + star);
        }

        public void SetStatBit(int chapter, int level, int star, bool flag)
        {
            s_StarFlags.Set(this, chapter * 64 + level * 4 + star, flag);
        }

        public bool CheckStaReWardttBit(int rewardId)
        {
            return s_RewardFlags.Check(this, rewardId);
        }

        public void SetStaReWardttBit(int rewardId)
        {
            s_RewardFlags.Set(this, rewardId);
        }
    }
}
