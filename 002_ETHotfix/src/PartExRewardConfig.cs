/*
 * Declares the category for part-ex reward rows and the row type. The category ties ACategory to
 * PartExRewardConfig and the Unit/PartExRewardConfig file, and sets the static Instance once
 * EndInit has run. Each row carries a unit id, level, quality, attack, defense and HP as integers,
 * plus two refine arrays: one of ids and one of Fix64 values. All of them are read lazily on first
 * access.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PartExRewardConfigCategory: ACategory<PartExRewardConfig>
	{
		/// <summary>
		/// Null before EndInit finishes, and any later category instance overwrites it.
		/// </summary>
		public static PartExRewardConfigCategory Instance;
		public override System.Type ConfigType => typeof(PartExRewardConfig);
		public override string ConfigFile => "Unit/PartExRewardConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>机战奖励配置</summary>
	public class PartExRewardConfig: IConfig
	{
		/// <summary>机战ID</summary>
		protected int m_UnitId;
		/// <summary>机战ID</summary>
		public int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		/// <summary>等级</summary>
		protected int m_Level;
		/// <summary>等级</summary>
		public int Level
		{
			get
			{
				Initialize();
				return m_Level;
			}
			protected set
			{
				m_Level = value;
			}
		}
		/// <summary>品质</summary>
		protected int m_Quality;
		/// <summary>品质</summary>
		public int Quality
		{
			get
			{
				Initialize();
				return m_Quality;
			}
			protected set
			{
				m_Quality = value;
			}
		}
		/// <summary>攻击力</summary>
		protected int m_Attack;
		/// <summary>攻击力</summary>
		public int Attack
		{
			get
			{
				Initialize();
				return m_Attack;
			}
			protected set
			{
				m_Attack = value;
			}
		}
		/// <summary>防御力</summary>
		protected int m_Defense;
		/// <summary>防御力</summary>
		public int Defense
		{
			get
			{
				Initialize();
				return m_Defense;
			}
			protected set
			{
				m_Defense = value;
			}
		}
		/// <summary>HP</summary>
		protected int m_Hp;
		/// <summary>HP</summary>
		public int Hp
		{
			get
			{
				Initialize();
				return m_Hp;
			}
			protected set
			{
				m_Hp = value;
			}
		}
		/// <summary>属性ID</summary>
		protected int[] m_RefineAttrIds;
		/// <summary>属性ID</summary>
		public int[] RefineAttrIds
		{
			get
			{
				Initialize();
				return m_RefineAttrIds;
			}
			protected set
			{
				m_RefineAttrIds = value;
			}
		}
		/// <summary>属性加成数组</summary>
		protected Fix64[] m_RefineAttrValues;
		/// <summary>属性加成数组</summary>
		public Fix64[] RefineAttrValues
		{
			get
			{
				Initialize();
				return m_RefineAttrValues;
			}
			protected set
			{
				m_RefineAttrValues = value;
			}
		}
		public PartExRewardConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			// Each value passes through its protected setter, which only stores it, so Initialize
			// is not re-entered.
			UnitId = QueryInt("UnitId");
			Level = QueryInt("Level");
			Quality = QueryInt("Quality");
			Attack = QueryInt("Attack");
			Defense = QueryInt("Defense");
			Hp = QueryInt("Hp");
			// RefineAttrIds and RefineAttrValues are read as two independent columns, and their
			// lengths are not compared here, so pairing them by index depends on the data. Both
			// getters return the stored arrays themselves, not copies.
			RefineAttrIds = QueryIntArrayS("RefineAttrIds");
			// QueryFix64ArrayS yields Fix64 values, not floats, for the refine bonuses.
			RefineAttrValues = QueryFix64ArrayS("RefineAttrValues");
			return base.Initialize();
		}
	}
}
