/*
 * Holds per-player state for a dodge-ball theme: daily, total and best scores, join and buy
 * counters, a long seed, a unit number, a long best rank score and a total-times counter. Each
 * property maps to one key of the theme store. The class holds no logic, so callers read and
 * update each value directly.
 */
namespace ETModel
{
    public class DodgeBall : Theme
    {
        public int DailyScore
        {
            get
            {
                return GetInt("ds");
            }
            set
            {
                SetInt("ds", value);
            }
        }

        public int TotalScore
        {
            get
            {
                return GetInt("ts");
            }
            set
            {
                SetInt("ts", value);
            }
        }

        public int MaxScore
        {
            get
            {
                return GetInt("ms");
            }
            set
            {
                SetInt("ms", value);
            }
        }

        public int JoinTimes
        {
            get
            {
                return GetInt("jt");
            }
            set
            {
                SetInt("jt", value);
            }
        }

        public int BuyTimes
        {
            get
            {
                return GetInt("bt");
            }
            set
            {
                SetInt("bt", value);
            }
        }

        public long Seed
        {
            get
            {
                return GetLong("seed");
            }
            set
            {
                SetLong("seed", value);
            }
        }

        public int UnitNo
        {
            get
            {
                return GetInt("no");
            }
            set
            {
                SetInt("no", value);
            }
        }

        /// <summary>
        /// Kept as a long under p1, apart from the int MaxScore under ms. This class never derives
        /// one from the other.
        /// </summary>
        public long MaxRankScore
        {
            get
            {
                return GetLong("p1");
            }
            set
            {
                SetLong("p1", value);
            }
        }
        
        /// <summary>
        /// Stored under p2 and kept apart from JoinTimes (jt). Neither counter updates the other
        /// here.
        /// </summary>
        public int TotalTimes
        {
            get
            {
                return GetInt("p2");
            }
            set
            {
                SetInt("p2", value);
            }
        }

        public DodgeBall(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
