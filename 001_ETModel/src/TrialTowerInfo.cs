namespace ETModel
{
    /// <summary>
    /// 试炼塔: the role's progress in the single and the all-units tower (storey * 100 + wave),
    /// the wave rewards taken, the server rewards taken and today's auto challenges.
    /// </summary>
    public class TrialTowerInfo : IRoleObject
    {
        /// <summary>
        /// A storey has 100 wave flags: storey * 100 + wave.
        /// </summary>
        private static readonly BitFlagValue s_SingleWaveFlags = new BitFlagValue("0a", 1);
        private static readonly BitFlagValue s_AllWaveFlags = new BitFlagValue("0b", 1);
        private static readonly BitFlagValue s_SingleServerFlags = new BitFlagValue("0c", 1);
        private static readonly BitFlagValue s_AllServerFlags = new BitFlagValue("0d", 1);

        public override string DataKey
        {
            get { return "trialtower"; }
        }

        public TrialTowerInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        //单挑进度
        public int SingleLevel
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        //全体进度
        public int AllLevel
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        //今日单挑自动挑战
        public int DailySingleFags
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        //今日全体自动挑战
        public int DailyAllFags
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        public bool CheckWaveBit(bool isSingle, int storey, int wave)
        {
            return (isSingle ? s_SingleWaveFlags : s_AllWaveFlags).Check(this, storey * 100 + wave);
        }

        public void SetWaveBit(bool isSingle, int storey, int wave, bool flag)
        {
            (isSingle ? s_SingleWaveFlags : s_AllWaveFlags).Set(this, storey * 100 + wave, flag);
        }

        public bool CheckWaveServerBit(bool isSingle, int storey)
        {
            return (isSingle ? s_SingleServerFlags : s_AllServerFlags).Check(this, storey);
        }

        public void SetWaveServerBit(bool isSingle, int storey, bool flag)
        {
            (isSingle ? s_SingleServerFlags : s_AllServerFlags).Set(this, storey, flag);
        }

        public bool CheckDailyBit(bool isSingle, int index)
        {
            return ((isSingle ? this.DailySingleFags : this.DailyAllFags) & (1 << index)) != 0;
        }

        public void SetDailyBit(bool isSingle, int index)
        {
            if (isSingle)
            {
                this.DailySingleFags |= 1 << index;
            }
            else
            {
                this.DailyAllFags |= 1 << index;
            }
        }
    }
}
