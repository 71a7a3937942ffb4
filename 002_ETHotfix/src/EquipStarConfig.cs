using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 装备升星: per equip type, the star steps (step i raises star i to i + 1): the chips it costs,
	/// the awake level the star allows, and the attributes the star gives.
	/// </summary>
	[Config((int)ETModel.ConfigType.GameData)]
	public class EquipStarConfigCategory : ACategory<EquipStarConfig>
	{
		public static EquipStarConfigCategory Instance;

		/// <summary>
		/// The highest star (the most steps any type has).
		/// </summary>
		public int MaxStar { get; private set; }

		protected override void OnInitialized()
		{
			base.OnInitialized();
			MaxStar = 0;
			foreach (int id in dict.Keys)
			{
				if (id % 100 > MaxStar)
					MaxStar = id % 100;
			}
		}

		public EquipStarConfig GetConfig(EquipType equipType, int star)
		{
			// Row id is type*100 + star + 1, as EquipRefineConfig's (guessed alike).
			int id = (int)equipType * 100 + star + 1;
			return Get(id);
		}

		/// <summary>
		/// The awake level an equip of the type may reach at the star (0 without a row).
		/// </summary>
		public int GetStarLimitLevel(EquipType equipType, int star)
		{
			return GetConfig(equipType, star)?.LimitLevel ?? 0;
		}

		public override System.Type ConfigType => typeof(EquipStarConfig);
		public override string ConfigFile => "Equip/EquipStarConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EquipStarConfig : MultiAttrConfigBase
	{
		protected int m_Chip;
		protected int m_LimitLevel;
		protected Fix64 m_BaseAttr;

		// 升星消耗的碎片；该星级的觉醒等级上限；基础属性加成（百分比）
		public int Chip { get { Initialize(); return m_Chip; } protected set { m_Chip = value; } }
		public int LimitLevel { get { Initialize(); return m_LimitLevel; } protected set { m_LimitLevel = value; } }
		public Fix64 BaseAttr { get { Initialize(); return m_BaseAttr; } protected set { m_BaseAttr = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Chip = QueryInt("Chip");
			LimitLevel = QueryInt("LimitLevel");
			BaseAttr = QueryFix64("BaseAttr");
			return base.Initialize();
		}
	}
}
