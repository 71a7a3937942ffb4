using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// One config row. Import keeps the row's data and reads its Id; the other columns are read by
    /// the subclass's Initialize on the first getter, through the Query methods. Initialize of a
    /// subclass sets its fields and ends with base.Initialize, which marks the row loaded, builds
    /// the bonus when the row has one, then runs OnInitialized.
    /// </summary>
    public abstract class IConfig
    {
        protected DData m_Data;
        protected bool m_Initialized;
        protected bool m_HasBonus = true;
        protected List<BonusInfo> m_BonusList;

        public int Id { get; protected set; }

        /// <summary>
        /// The row's data as imported, for a subclass that reads its columns by pattern.
        /// </summary>
        public DData DB => m_Data;

        public void Import(DData data)
        {
            m_Data = data;
            Id = data.QueryInt("Id");
        }

        public virtual bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

            m_Initialized = true;
            if (m_HasBonus)
            {
                BuildBonus();
            }

            OnInitialized();
            return true;
        }

        /// <summary>
        /// The row's rewards from its BonusId1/BonusNum1, BonusId2/BonusNum2, ... columns, up to
        /// the first BonusIdn the row does not hold; a pair with no id or amount is left out.
        /// </summary>
        protected virtual void BuildBonus()
        {
            m_BonusList = new List<BonusInfo>();
            for (int i = 1; m_Data.ContainsKey("BonusId" + i); ++i)
            {
                int classId = m_Data.QueryInt("BonusId" + i);
                int amount = m_Data.QueryInt("BonusNum" + i);
                if (classId > 0 && amount > 0)
                {
                    m_BonusList.Add(BonusInfo.Build(classId, amount));
                }
            }
        }

        /// <summary>
        /// The row's data as loaded, shared by every reader: copy it before changing it.
        /// </summary>
        public DData GetReadOnlyData()
        {
            return m_Data;
        }

        /// <summary>
        /// The rewards of a row that has them (empty for one that has none).
        /// </summary>
        public List<BonusInfo> GetBonusInfos()
        {
            Initialize();
            return m_BonusList ??= new List<BonusInfo>();
        }

        public BonusInfo GetFirstBonus()
        {
            List<BonusInfo> list = GetBonusInfos();
            return list.Count > 0 ? list[0] : null;
        }

        protected virtual void OnInitialized()
        {
        }

        public int QueryInt(string key)
        {
            return m_Data.QueryInt(key);
        }

        public long QueryLong(string key)
        {
            return m_Data.QueryLong(key);
        }

        public bool QueryBoolean(string key)
        {
            return m_Data.QueryBoolean(key);
        }

        public string QueryString(string key)
        {
            return m_Data.QueryString(key);
        }

        public float QueryFloat(string key)
        {
            return m_Data.QueryFloat(key);
        }

        public Fix64 QueryFix64(string key)
        {
            return m_Data.QueryFix64(key);
        }

        public T QueryEnum<T>(string key) where T : struct, Enum
        {
            return m_Data.QueryEnum<T>(key);
        }

        public DData QueryData(string key)
        {
            return m_Data.QueryData(key);
        }

        // The S forms never give null: an empty cell reads as an empty array or data.

        public DData QueryDataS(string key)
        {
            return m_Data.QueryData(key) ?? new DData();
        }

        public DData[] QueryDataArrayS(string key)
        {
            return m_Data.QueryDataArray(key) ?? Array.Empty<DData>();
        }

        public long[] QueryLongArrayS(string key)
        {
            return m_Data.QueryLongArray(key) ?? Array.Empty<long>();
        }

        public float[] QueryFloatArrayS(string key)
        {
            return m_Data.QueryArray<float>(key) ?? Array.Empty<float>();
        }

        /// <summary>
        /// Null for an empty cell.
        /// </summary>
        public Fix64[] QueryFix64Array(string key)
        {
            return m_Data.QueryFix64Array(key);
        }

        public Fix64[] QueryFix64ArrayS(string key)
        {
            return m_Data.QueryFix64Array(key) ?? Array.Empty<Fix64>();
        }

        public int[] QueryIntArrayS(string key)
        {
            return m_Data.QueryIntArray(key) ?? Array.Empty<int>();
        }

        public string[] QueryStringArrayS(string key)
        {
            return m_Data.QueryStringArray(key) ?? Array.Empty<string>();
        }
    }
}
