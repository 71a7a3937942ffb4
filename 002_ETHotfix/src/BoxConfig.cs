/*
 * A gift box or pack row. Type groups rows into one box, and each row names a reward item
 * (ClassId, Amount) and its draw Weight. It also carries group-level settings such as BoxType,
 * chip, sort and unlock values. Every getter calls Initialize, so all columns are read by name on
 * first access. BoxConfigCategory then groups rows by Type and copies group settings from the
 * first row seen for each Type.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 宝箱与礼包配置
	/// </summary>
	public class BoxConfig : IConfig
	{

        /// <summary>
        /// Type
        /// </summary>
        protected int m_Type;

        /// <summary>
        /// BoxType
        /// </summary>
        protected BoxType m_BoxType;

        /// <summary>
        /// FirstItem
        /// </summary>
        protected bool m_FirstItem;

        /// <summary>
        /// ClassId
        /// </summary>
        protected int m_ClassId;

        /// <summary>
        /// Amount
        /// </summary>
        protected int m_Amount;

        /// <summary>
        /// Weight
        /// </summary>
        protected int m_Weight;

        /// <summary>
        /// Broadcast
        /// </summary>
        protected bool m_Broadcast;

        /// <summary>
        /// ChannelEnable
        /// </summary>
        protected string[] m_ChannelEnable;

        /// <summary>
        /// Seed
        /// </summary>
        protected int m_Seed;

        /// <summary>
        /// BonusType
        /// </summary>
        protected int m_BonusType;

        /// <summary>
        /// ChipId
        /// </summary>
        protected int m_ChipId;

        /// <summary>
        /// ChipNum
        /// </summary>
        protected int m_ChipNum;

        /// <summary>
        /// Count
        /// </summary>
        protected int m_Count;

        /// <summary>
        /// SortValue
        /// </summary>
        protected int m_SortValue;

        /// <summary>
        /// UnlockKind
        /// </summary>
        protected int m_UnlockKind;

        /// <summary>
        /// RateType
        /// </summary>
        protected int m_RateType;

        /// <summary>
        /// Rate
        /// </summary>
        protected int m_Rate;

        /// <summary>
        /// Record id used with RandomLimit; Validate requires it to be nonzero and unique among
        /// rows whose RandomLimit is nonzero.
        /// </summary>
        protected int m_RandomRecordId;
        
        /// <summary>
        /// Zero means no random limit; such rows are skipped by the record id check in Validate.
        /// </summary>
        protected int m_RandomLimit;

        /// <summary>
        /// Read from the Disable column; the group copies it from its first row only.
        /// </summary>
        protected bool m_Disable;

        /// <summary>
        /// Type
        /// </summary>
        public int Type
        {
            // Type is the key that BoxConfigCategory groups rows by; Validate also matches it
            // against item ids of Box type.
            get
            {
                Initialize();
                return m_Type;
            }
            protected set
            {
                m_Type = value;
            }
        }
        /// <summary>
        /// BoxType
        /// </summary>
        public BoxType BoxType
        {
            // Validate expects this to equal the matching item's ChildType; the category also uses
            // it to pick out Golin, Time and TimeSelect boxes.
            get
            {
                Initialize();
                return m_BoxType;
            }
            protected set
            {
                m_BoxType = value;
            }
        }
        /// <summary>
        /// FirstItem
        /// </summary>
        public bool FirstItem
        {
            // Rows with this set add their Id to the group's FirstItems list.
            get
            {
                Initialize();
                return m_FirstItem;
            }
            protected set
            {
                m_FirstItem = value;
            }
        }
        /// <summary>
        /// ClassId
        /// </summary>
        public int ClassId
        {
            // ClassId keys the group's custom lookup when that lookup exists; for Time and
            // TimeSelect boxes, the first row's ClassId keys the time box index.
            get
            {
                Initialize();
                return m_ClassId;
            }
            protected set
            {
                m_ClassId = value;
            }
        }
        /// <summary>
        /// Amount
        /// </summary>
        public int Amount
        {
            // Amount is what GetBoxBonuNum returns for the first row with a given ClassId.
            get
            {
                Initialize();
                return m_Amount;
            }
            protected set
            {
                m_Amount = value;
            }
        }
        /// <summary>
        /// Weight
        /// </summary>
        public int Weight
        {
            // Summed into the group's AllWeight; a first row with weight 0 makes the group also
            // keep a ClassId lookup.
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
        /// <summary>
        /// Broadcast
        /// </summary>
        public bool Broadcast
        {
            get
            {
                Initialize();
                return m_Broadcast;
            }
            protected set
            {
                m_Broadcast = value;
            }
        }
        /// <summary>
        /// ChannelEnable
        /// </summary>
        public string[] ChannelEnable
        {
            // An empty array enables the row in every channel; otherwise the current channel
            // string must be listed, or the row is left out of all groups.
            get
            {
                Initialize();
                return m_ChannelEnable;
            }
            protected set
            {
                m_ChannelEnable = value;
            }
        }

        /// <summary>
        /// Seed
        /// </summary>
        public int Seed
        {
            get
            {
                Initialize();
                return m_Seed;
            }
            protected set
            {
                m_Seed = value;
            }
        }
        /// <summary>
        /// BonusType
        /// </summary>
        public int BonusType
        {
            get
            {
                Initialize();
                return m_BonusType;
            }
            protected set
            {
                m_BonusType = value;
            }
        }
        /// <summary>
        /// ChipId
        /// </summary>
        public int ChipId
        {
            // A positive ChipId on a group's first row registers the group for lookup by that chip
            // id.
            get
            {
                Initialize();
                return m_ChipId;
            }
            protected set
            {
                m_ChipId = value;
            }
        }
        /// <summary>
        /// ChipNum
        /// </summary>
        public int ChipNum
        {
            // Copied into the group from the group's first row.
            get
            {
                Initialize();
                return m_ChipNum;
            }
            protected set
            {
                m_ChipNum = value;
            }
        }
        /// <summary>
        /// Count
        /// </summary>
        public int Count
        {
            // Like UnlockKind and RateType, only the first row of each Type feeds this value into
            // the group.
            get
            {
                Initialize();
                return m_Count;
            }
            protected set
            {
                m_Count = value;
            }
        }
        /// <summary>
        /// SortValue
        /// </summary>
        public int SortValue
        {
            // The group's SortValue orders GolinBoxList.
            get
            {
                Initialize();
                return m_SortValue;
            }
            protected set
            {
                m_SortValue = value;
            }
        }
        /// <summary>
        /// UnlockKind
        /// </summary>
        public int UnlockKind
        {
            get
            {
                Initialize();
                return m_UnlockKind;
            }
            protected set
            {
                m_UnlockKind = value;
            }
        }
        /// <summary>
        /// RateType
        /// </summary>
        public int RateType
        {
            get
            {
                Initialize();
                return m_RateType;
            }
            protected set
            {
                m_RateType = value;
            }
        }
        /// <summary>
        /// Rate
        /// </summary>
        public int Rate
        {
            get
            {
                Initialize();
                return m_Rate;
            }
            protected set
            {
                m_Rate = value;
            }
        }

        /// <summary>
        /// 随机限制
        /// </summary>
        public int RandomRecordId
        {
            get
            {
                Initialize();
                return m_RandomRecordId;
            }
            protected set
            {
                m_RandomRecordId = value;
            }
        }

        /// <summary>
        /// 该专属礼包生效时的限制次数(其他专属礼包数量会超过此数量,判定为无效礼包，不判定次数限制为0)
        /// </summary>
        public int RandomLimit
        {
            get
            {
                Initialize();
                return m_RandomLimit;
            }
            protected set
            {
                m_RandomLimit = value;
            }
        }

        /// <summary>
        /// 是否为无效礼包
        /// </summary>
        public bool Disable
        {
            get
            {
                Initialize();
                return m_Disable;
            }
            protected set
            {
                m_Disable = value;
            }
        }

        /// <summary>
        /// Clears the inherited m_HasBonus flag on construction.
        /// </summary>
        public BoxConfig()
		{
			m_HasBonus = false;
		}


		public override bool Initialize()
		{
			// Returns early once m_Initialized is set, so repeated getter calls do not query the
			// columns again.
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			// BoxType is parsed as an enum and ChannelEnable as a string array; the other columns
			// are plain int and bool reads.
			BoxType = QueryEnum<BoxType>("BoxType");
			FirstItem = QueryBoolean("FirstItem");
			ClassId = QueryInt("ClassId");
			Amount = QueryInt("Amount");
			Weight = QueryInt("Weight");
			Broadcast = QueryBoolean("Broadcast");
			ChannelEnable = QueryStringArrayS("ChannelEnable");
			Seed = QueryInt("Seed");
			BonusType = QueryInt("BonusType");
			ChipId = QueryInt("ChipId");
			ChipNum = QueryInt("ChipNum");
			Count = QueryInt("Count");
			SortValue = QueryInt("SortValue");
			UnlockKind = QueryInt("UnlockKind");
			RateType = QueryInt("RateType");
			Rate = QueryInt("Rate");
			RandomRecordId = QueryInt("RandomRecordId");
			RandomLimit = QueryInt("RandomLimit");
			Disable = QueryBoolean("Disable");
			return base.Initialize();
		}
	}

}
