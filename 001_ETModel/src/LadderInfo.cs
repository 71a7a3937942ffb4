/*
 * Tracks a role's weekly ladder record under "ladder": score, levels, fight and win counts, a
 * match list and two sets of reward flags. Version holds the week start the record belongs to.
 * IsValid compares it with the week start from DateMgr.Game, so callers can check it before
 * trusting the weekly counters. WinRate is derived from FightAmount and WinAmount rather than
 * stored. Weekly and worship flags each use their own static BitFlagValue32 on separate keys.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETModel
{
    public class LadderInfo : IRoleObject
    {
        /// <summary>
        /// On "0b", apart from the worship flags on "0c", so clearing one set leaves the other
        /// untouched.
        /// </summary>
        private static readonly BitFlagValue32 s_WeeklyFlags = new BitFlagValue32("0b", 1);
        private static readonly BitFlagValue32 s_WorshipFlags = new BitFlagValue32("0c", 1);

        public override string DataKey
        {
            get { return "ladder"; }
        }

        public long Version
        {
            get { return GetLong("ver", 0); }
            set { SetLong("ver", value); }
        }

        public int Score
        {
            get { return GetInt("sc", 0); }
            set { SetInt("sc", value); }
        }

        public int LadderLevel
        {
            get { return GetInt("p1", 1); }
            set { SetInt("p1", value); }
        }

        public int LadderUnitLevel
        {
            get { return GetInt("p2", 1); }
            set { SetInt("p2", value); }
        }


        /// <summary>
        /// A time at or below 0, including the default -1, means the current week; a positive time
        /// picks the week that contains that time.
        /// </summary>
        public bool IsValid(long time = -1)
        {
            int startTime = 0;
            if (time <= 0)
            {
                startTime = DateMgr.Game.GetWeekStartTime();
            }
            else
            {
                startTime = DateMgr.Game.GetWeekStartTime(time);
            }

            // True only on an exact match; a fresh record has Version 0, so it matches no week
            // whose start is nonzero.
            return Version == startTime;
        }


        /// <summary>
        /// 参与次数
        /// </summary>
        public int FightAmount
        {
            get { return GetInt("f", 0); }
            set { SetInt("f", value); }
        }

        /// <summary>
        /// 胜利次数
        /// </summary>
        public int WinAmount
        {
            get { return GetInt("w", 0); }
            set { SetInt("w", value); }
        }

        /// <summary>
        /// 挑战次数
        /// </summary>
        public int BattleCount
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        /// <summary>
        /// 购买次数
        /// </summary>
        public int BuyCount
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        /// <summary>
        /// 匹配时间
        /// </summary>
        public int MatchTime
        {
            get { return GetInt("mt", 0); }
            set { SetInt("mt", value); }
        }

        public int MaxScore
        {
            get { return GetInt("msc", 0); }
            set { SetInt("msc", value); }
        }

        /// <summary>
        /// Kept as a long list under "ms"; the setter uses the generic Set rather than a typed
        /// setter.
        /// </summary>
        public List<long> Matchs
        {
            get { return GetLongList("ms"); }
            set { Set("ms", value); }
        }

        public float WinRate
        {
            get
            {
                // The guard keeps the float division below from yielding NaN on a record with no
                // fights.
                if (FightAmount <= 0)
                    return 0;

                // Returned as a percentage: 3 wins of 4 fights gives 0.75 * 100 = 75.
                return ((float)WinAmount / (float)FightAmount) * 100;
            }
        }

        /// <summary>
        /// 赛季战斗次数
        /// </summary>
        public int SeasonBattleCount
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        /// <summary>
        /// Only ever sets a bit to true; ClearWeeklyReward is the way back, and the worship methods
        /// follow the same pattern.
        /// </summary>
        public void SetWeeklyReward(int index)
        {
            s_WeeklyFlags.Set(this, index, true);
        }

        public bool IsWeeklyReward(int index)
        {
            return s_WeeklyFlags.Check(this, index);
        }

        public void ClearWeeklyReward()
        {
            s_WeeklyFlags.Clear(this, 1);
        }

        public void SetWorshipReward(int index)
        {
            s_WorshipFlags.Set(this, index, true);
        }

        public bool IsWorshipReward(int index)
        {
            return s_WorshipFlags.Check(this, index);
        }

        public void ClearWorshipReward()
        {
            s_WorshipFlags.Clear(this, 1);
        }

        public LadderInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }
    }
}
