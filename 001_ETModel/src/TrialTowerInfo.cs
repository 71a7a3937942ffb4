/*
 * Keeps a role's trial tower record in its role data. Progress and the daily masks are plain ints
 * under short keys, and the wave and per-storey server flags are entries of four FragmentValue
 * slots. The single and all-units modes share every method, and the isSingle argument picks which
 * key or slot is read or written.
 */
namespace ETModel
{
    /// <summary>
    /// 试炼塔: the role's progress in the single and the all-units tower (storey * 100 + wave),
    /// the wave rewards taken, the server rewards taken and today's auto challenges.
    /// </summary>
    public class TrialTowerInfo : IRoleObject
    {
        /// <summary>
        /// A storey has 100 wave flags: storey * 100 + wave. One-bit counters, so that
        /// TrialTowerExtension resets the flags 0 to n (Reset).
        /// </summary>
        public static readonly FragmentValue SingleWaveFlags = new FragmentValue("0a", 1);
        public static readonly FragmentValue AllWaveFlags = new FragmentValue("0b", 1);
        public static readonly FragmentValue SingleWaveServer = new FragmentValue("0c", 1);
        public static readonly FragmentValue AllWaveServer = new FragmentValue("0d", 1);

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

        /// <summary>
        /// A wave flag sits at index storey * 100 + wave, so storey 3 wave 7 is entry 307. The wave
        /// must stay below 100, or it lands on the next storey's entries. Any stored value above
        /// zero counts as set.
        /// </summary>
        public bool CheckWaveBit(bool isSingle, int storey, int wave)
        {
            return (isSingle ? SingleWaveFlags : AllWaveFlags).Get(this, storey * 100 + wave) > 0;
        }

        public void SetWaveBit(bool isSingle, int storey, int wave, bool flag)
        {
            (isSingle ? SingleWaveFlags : AllWaveFlags).Set(this, storey * 100 + wave, flag ? 1 : 0);
        }

        /// <summary>
        /// Server flags are indexed by storey alone, so there is one flag per storey and none per
        /// wave.
        /// </summary>
        public bool CheckWaveServerBit(bool isSingle, int storey)
        {
            return (isSingle ? SingleWaveServer : AllWaveServer).Get(this, storey) > 0;
        }

        public void SetWaveServerBit(bool isSingle, int storey, bool flag)
        {
            (isSingle ? SingleWaveServer : AllWaveServer).Set(this, storey, flag ? 1 : 0);
        }

        /// <summary>
        /// Each index is one bit of a 32-bit int, so it should be 0 to 31. C# masks the shift
        /// count, so index 32 reads bit 0 again.
        /// </summary>
        public bool CheckDailyBit(bool isSingle, int index)
        {
            return ((isSingle ? this.DailySingleFags : this.DailyAllFags) & (1 << index)) != 0;
        }

        /// <summary>
        /// This only turns a bit on; clearing one means assigning DailySingleFags or DailyAllFags
        /// directly.
        /// </summary>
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
