using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 周常数据: what the role counts per week (its week number, active points, charge, store
    /// purchases, whether it shared a draw). Only "week" is kept over a new week; the other keys are
    /// ours, as MonthlyData keeps the same kinds of values.
    /// </summary>
    public class WeeklyData : IRoleObject
    {
        private static readonly BitFlagValue32 s_StatusFlag = new BitFlagValue32("0a", 1);

        private static readonly FragmentValue s_EmallValue = new FragmentValue("0m", 5);

        private const int DrawShared = 1;

        public override string DataKey
        {
            get { return "weekly"; }
        }

        public WeeklyData(DDomain domain, DData db) : base(domain, db, true, true) { }

        public int Week
        {
            get { return GetInt("week", 0); }
            set { SetInt("week", value); }
        }

        public int Active
        {
            get { return GetInt("active", 0); }
            set { SetInt("active", value); }
        }

        public int Charge
        {
            get { return GetInt("cv", 0); }
            set { SetInt("cv", value); }
        }

        public bool IsDrawShared
        {
            get { return s_StatusFlag.Check(this, DrawShared); }
            set { s_StatusFlag.Set(this, DrawShared, value); }
        }

        /// <summary>
        /// The keys the data holds now (a copy, to change the data by).
        /// </summary>
        public List<string> MutableKeys => new List<string>(this.GetReadOnlyData().Keys);

        public int GetEmall(int id) { return s_EmallValue.Get(this, id); }
        public void AddEmall(int id, int times = 1) { s_EmallValue.Add(this, id, times); }
        public void SubEmall(int id, int times = 1) { s_EmallValue.Sub(this, id, times); }
    }
}
