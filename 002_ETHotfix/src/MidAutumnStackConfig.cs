/*
 * Registers the mid-autumn stack reward table and defines its row type. The category names
 * MidAutumnStackConfig and its path, and publishes itself in Instance after base.EndInit. Each row
 * holds a No and three id/count reward slots, seven integers in all. They are loaded on the first
 * getter call through Initialize and stored via protected setters before base.Initialize() runs.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MidAutumnStackConfigCategory : ThemeConfigCategory
	{
		/// <summary>
		/// Typed static handle, which is null until EndInit.
		/// </summary>
		public new static MidAutumnStackConfigCategory Instance;

		public override Type ConfigType => typeof(MidAutumnStackConfig);

		public override string ConfigFile => "Theme/MidAutumnStackConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class MidAutumnStackConfig : ThemeConfig
	{
		protected int m_No;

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
				// The first property read loads all seven columns.
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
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

		public MidAutumnStackConfig()
			: base()
		{
			// Set before any load, so the reward flag is ready when Initialize first runs.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				// Later calls return false and skip reloading.
				return false;
			}
			No = QueryInt("No");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			// Runs after all seven fields are filled.
			return base.Initialize();
		}
	}
}
