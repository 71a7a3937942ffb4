/*
 * Holds one region-survey task row. Pool, Star, Weight, Duration and ClueId are integers, NameKey
 * and DescKey are strings, and ItemIds and Amounts are arrays. Every getter calls Initialize
 * first, so the first read of any property loads all nine columns, and later reads return the
 * cached fields. The two arrays are filled by separate array queries, QueryIntArrayS and
 * QueryLongArrayS, and the class does not relate their contents.
 */
using ETModel;

namespace ETHotfix
{
    public class ThemeRegionSurveyTaskConfig : IConfig
    {
        #region Base
        protected int m_Pool;
        public int Pool
        {
            get
            {
                Initialize();
                return m_Pool;
            }

            protected set
            {
                m_Pool = value;
            }
        }
        protected int m_Star;
        public int Star
        {
            get
            {
                Initialize();
                return m_Star;
            }

            protected set
            {
                m_Star = value;
            }
        }
        /// <summary>
        /// Weight is stored as read and is not normalized against other rows here. Any weighted
        /// choice over rows happens elsewhere.
        /// </summary>
        protected int m_Weight;
        public int Weight
        {
            get
            {
                Initialize();
                return m_Weight;
            }

            protected set
            {
                m_Weight = value;
            }
        }
        protected int m_Duration;
        public int Duration
        {
            get
            {
                Initialize();
                return m_Duration;
            }

            protected set
            {
                m_Duration = value;
            }
        }
        protected string m_NameKey;
        public string NameKey
        {
            get
            {
                Initialize();
                return m_NameKey;
            }

            protected set
            {
                m_NameKey = value;
            }
        }
        /// <summary>
        /// ClueId is kept as a plain integer, and this class does not look it up in any other
        /// table.
        /// </summary>
        protected int m_ClueId;
        public int ClueId
        {
            get
            {
                Initialize();
                return m_ClueId;
            }

            protected set
            {
                m_ClueId = value;
            }
        }
        /// <summary>
        /// ItemIds is read as an int array and Amounts as a long array. Nothing checks that the two
        /// have the same length, so code that pairs them by index must handle a mismatch itself.
        /// </summary>
        protected int[] m_ItemIds;
        public int[] ItemIds
        {
            get
            {
                Initialize();
                // The getter returns the stored array itself, so a caller that writes into it
                // changes this row's cached data.
                return m_ItemIds;
            }

            protected set
            {
                m_ItemIds = value;
            }
        }
        protected long[] m_Amounts;
        public long[] Amounts
        {
            get
            {
                Initialize();
                // Like ItemIds, the stored array is handed out directly rather than copied, so
                // writes through the returned reference change the row.
                return m_Amounts;
            }

            protected set
            {
                m_Amounts = value;
            }
        }
        protected string m_DescKey;
        public string DescKey
        {
            get
            {
                Initialize();
                return m_DescKey;
            }

            protected set
            {
                m_DescKey = value;
            }
        }
        #endregion

        public ThemeRegionSurveyTaskConfig()
        {
            // This row type is flagged as carrying no bonus data, even though it has item and
            // amount columns.
            m_HasBonus = false;
        }

        public override bool Initialize()
        {
            // A repeat call returns false and leaves the arrays already stored unchanged.
            if (m_Initialized)
            {
                return false;
            }
            // All nine columns are assigned through setters that do not call Initialize, so the
            // load cannot recurse.
            Pool = QueryInt("Pool");
            Star = QueryInt("Star");
            Weight = QueryInt("Weight");
            Duration = QueryInt("Duration");
            NameKey = QueryString("NameKey");
            ClueId = QueryInt("ClueId");
            ItemIds = QueryIntArrayS("ItemIds");
            Amounts = QueryLongArrayS("Amounts");
            DescKey = QueryString("DescKey");
            // The first load reports whatever base.Initialize returns.
            return base.Initialize();
        }

    }
}
