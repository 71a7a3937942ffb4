/*
 * Holds one row of rank-bonus data: a group, a Max and a Min, and five bonus id/number pairs, each
 * exposed as a property over a protected field. Every getter calls Initialize before it returns,
 * so the row's columns are pulled in through QueryInt on first read rather than at construction.
 * Initialize fills all thirteen fields in one pass and then hands on to the base class. Once
 * m_Initialized is true, it returns false without querying again.
 */
using ETModel;

namespace ETHotfix
{
	public class PaperKiteRankConfig: RankBonusConfig
	{
		protected int m_Group;
		/// <summary>
		/// Group, Max and Min override RankBonusConfig members, so base-class code that reads them
		/// also triggers the lazy load here.
		/// </summary>
		public override int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}
		protected int m_Max;
		public override int Max
		{
			get
			{
				Initialize();
				return m_Max;
			}
			protected set
			{
				m_Max = value;
			}
		}
		protected int m_Min;
		public override int Min
		{
			get
			{
				Initialize();
				return m_Min;
			}
			protected set
			{
				m_Min = value;
			}
		}
		protected int m_BonusId1;
		public int BonusId1
		{
			get
			{
				Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}
		protected int m_BonusNum1;
		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		protected int m_BonusId2;
		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}
		protected int m_BonusNum2;
		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}
		protected int m_BonusId3;
		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}
		protected int m_BonusNum3;
		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}
		protected int m_BonusId4;
		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
			protected set
			{
				m_BonusId4 = value;
			}
		}
		protected int m_BonusNum4;
		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
			protected set
			{
				m_BonusNum4 = value;
			}
		}
		protected int m_BonusId5;
		public int BonusId5
		{
			get
			{
				Initialize();
				return m_BonusId5;
			}
			protected set
			{
				m_BonusId5 = value;
			}
		}
		protected int m_BonusNum5;
		public int BonusNum5
		{
			get
			{
				Initialize();
				return m_BonusNum5;
			}
			protected set
			{
				m_BonusNum5 = value;
			}
		}
		/// <summary>
		/// m_HasBonus is set true because this row carries BonusId/BonusNum pairs.
		/// </summary>
		public PaperKiteRankConfig(): base()
		{
			m_HasBonus = true;
		}

		
		public override bool Initialize()
		{
			// Guards against reloading once m_Initialized is true. Example: reading BonusNum3
			// first fills all thirteen fields, and a later read of Group then returns m_Group
			// without calling QueryInt again.
			if (m_Initialized) {
				return false;
			}
			
			// Fields are written directly, not through the setters. The setters only store the
			// value, so either path gives the same result and neither re-enters Initialize.
			m_Group = QueryInt("Group");
			m_Max = QueryInt("Max");
			m_Min = QueryInt("Min");
			m_BonusId1 = QueryInt("BonusId1");
			m_BonusNum1 = QueryInt("BonusNum1");
			m_BonusId2 = QueryInt("BonusId2");
			m_BonusNum2 = QueryInt("BonusNum2");
			m_BonusId3 = QueryInt("BonusId3");
			m_BonusNum3 = QueryInt("BonusNum3");
			m_BonusId4 = QueryInt("BonusId4");
			m_BonusNum4 = QueryInt("BonusNum4");
			m_BonusId5 = QueryInt("BonusId5");
			m_BonusNum5 = QueryInt("BonusNum5");
			// The base call runs after every field is filled, and its return value becomes this
			// method's result.
			return base.Initialize();
		}
	}
}
