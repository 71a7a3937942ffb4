namespace ETModel
{
    /// <summary>
    /// 每日首领: the role's daily boss (the boss round it joined, the damage of the round and in all, the step reached, the battles bought and used, the server reward it took).
    /// </summary>
    public class DailyBossInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return "dailyboss"; }
        }

        public DailyBossInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public long StartTime
        {
            get { return GetLong("p1", 0); }
            set { SetLong("p1", value); }
        }

        public long BossDamage
        {
            get { return GetLong("p2", 0); }
            set { SetLong("p2", value); }
        }

        public long AccuDamage
        {
            get { return GetLong("p3", 0); }
            set { SetLong("p3", value); }
        }

        public int BossStep
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        public int BattleBuy
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        public int BattleUse
        {
            get { return GetInt("p6", 0); }
            set { SetInt("p6", value); }
        }

        public int ServerRewardId
        {
            get { return GetInt("p7", 0); }
            set { SetInt("p7", value); }
        }

        /// <summary>
        /// The balance time of a round as older data kept it; DailyBossComponent.Sync reads it once
        /// and clears it. The key is guessed.
        /// </summary>
        public long BalanceTime
        {
            get { return GetLong("p8", 0); }
            set { SetLong("p8", value); }
        }
    }
}
