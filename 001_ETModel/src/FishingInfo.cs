namespace ETModel
{
    /// <summary>
    /// 钓鱼: the role's fishing (its level and experience, the rod's level and star, the farm fished at, free bait and bait bought, the catches in a row, the auto fishing switch and the time balanced).
    /// </summary>
    public class FishingInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return "fishing"; }
        }

        /// <summary>
        /// The fishing tasks whose red dot was clicked, by number (a flag each). The encode key is guessed.
        /// </summary>
        public static readonly BitFlagValue TaskBonusFlag = new BitFlagValue("0a", 1);

        public FishingInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public int FishingLevel
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public int FishingExp
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        public int FishingRodLevel
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        public int FishingRodStar
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        public int FishFarm
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        public int FreeBait
        {
            get { return GetInt("p6", 0); }
            set { SetInt("p6", value); }
        }

        public int BaitBuyCount
        {
            get { return GetInt("p7", 0); }
            set { SetInt("p7", value); }
        }

        public int FishTime
        {
            get { return GetInt("p8", 0); }
            set { SetInt("p8", value); }
        }

        public int ConsecutiveJunkCount
        {
            get { return GetInt("p9", 0); }
            set { SetInt("p9", value); }
        }

        public int JunkGuideProgress
        {
            get { return GetInt("p10", 0); }
            set { SetInt("p10", value); }
        }

        public bool FishAuto
        {
            get { return GetBoolean("p11", false); }
            set { SetBoolean("p11", value); }
        }

        public int Progress
        {
            get { return GetInt("p12", 0); }
            set { SetInt("p12", value); }
        }

        public int BalanceValue
        {
            get { return GetInt("p13", 0); }
            set { SetInt("p13", value); }
        }

        public long BalanceTime
        {
            get { return GetLong("p14", 0); }
            set { SetLong("p14", value); }
        }

        /// <summary>
        /// Forgets all fishing.
        /// </summary>
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
