/*
 * Holds one row of a market puzzle task table and reads its eleven integer columns lazily. Every
 * public getter first calls Initialize, which on its first run copies each named column into a
 * backing field through the protected setters and then returns base.Initialize(). Once
 * m_Initialized is true, later calls return false at once and the getters just return the stored
 * fields. The setters write the fields directly and never call Initialize, so storing values from
 * inside Initialize does not re-enter it.
 */
using ETModel;

namespace ETHotfix
{
	public class MarketPuzzleTaskConfig : ThemeTaskConfig
	{
		protected int m_No;

		protected int m_TaskId;

		protected int m_Cond;

		protected int m_TaskArg;

		protected int m_Reset;

		/// <summary>
		/// The reward columns come in three slots, each an id paired with a count: BonusId1 with
		/// BonusNum1, and so on up to slot 3.
		/// </summary>
		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		public override int No
		{
			get
			{
				// Reading any one property loads the whole row, not just this column.
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}

		public override int TaskId
		{
			get
			{
				Initialize();
				return m_TaskId;
			}
			protected set
			{
				m_TaskId = value;
			}
		}

		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}

		public override int TaskArg
		{
			get
			{
				Initialize();
				return m_TaskArg;
			}
			protected set
			{
				m_TaskArg = value;
			}
		}

		public override int Reset
		{
			get
			{
				Initialize();
				return m_Reset;
			}
			protected set
			{
				m_Reset = value;
			}
		}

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

		public MarketPuzzleTaskConfig()
			: base()
		{
			// Set in the constructor, so the flag is already true before the first property read
			// triggers Initialize.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// A false result means this call did no loading. Only the first run goes on to return
			// what the base initializer reports.
			if (m_Initialized)
			{
				return false;
			}
			// Columns are looked up by their string names, so renaming a column in the data means
			// changing the matching string here.
			No = QueryInt("No");
			TaskId = QueryInt("TaskId");
			Cond = QueryInt("Cond");
			TaskArg = QueryInt("TaskArg");
			Reset = QueryInt("Reset");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			// The base step runs only after every column of this row is stored, so the row's own
			// fields are already filled when it runs.
			return base.Initialize();
		}
	}
}
