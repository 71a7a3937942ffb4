/*
 * Registers the market sign-in table and defines its row type. The category supplies the row type
 * and path, and after base.EndInit it stores itself in the static Instance field. Each
 * MarketSignConfig row lazily reads Group, No, Cond, a Desc string and three id/count reward
 * slots. The load happens the first time any getter calls Initialize, and the values are written
 * through protected setters so loading never re-enters a getter.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MarketSignConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Typed static handle, which hides the base field. It is null until EndInit completes.
		/// </summary>
		public new static MarketSignConfigCategory Instance;

		public override Type ConfigType => typeof(MarketSignConfig);

		public override string ConfigFile => "Theme/MarketSignConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Set only after the base category has finished its own EndInit.
			Instance = this;
		}
	}

	public class MarketSignConfig : ThemeConfig
	{
		protected int m_Group;

		protected int m_No;

		protected int m_Cond;

		/// <summary>
		/// The only text column in this row. It is filled by QueryString rather than QueryInt.
		/// </summary>
		protected string m_Desc;

		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		public override int Group
		{
			get
			{
				// The first read of any property loads every column of the row.
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int No
		{
			get
			{
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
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

		public override string Desc
		{
			get
			{
				Initialize();
				return m_Desc;
			}
			protected set
			{
				m_Desc = value;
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

		public MarketSignConfig()
			: base()
		{
			// Set before any load, so the reward flag is in place when Initialize first runs.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Repeat calls return false without touching the stored values.
			if (m_Initialized)
			{
				return false;
			}
			Group = QueryInt("Group");
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			// The description is read as a string, and all other columns as integers.
			Desc = QueryString("Desc");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			// Runs after all ten columns are stored, and its result becomes the result of the
			// first Initialize call.
			return base.Initialize();
		}
	}
}
