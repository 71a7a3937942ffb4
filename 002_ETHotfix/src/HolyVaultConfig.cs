using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The holy vault (圣物宝库) levels of each difficulty (Group): the achievement that can be bought
	/// there, the rewards at 3, 6 and 9 stars, and the star buffs of its battle.
	/// </summary>
	[Config(-1073741568)]
	public class HolyVaultConfigCategory : ACategory<HolyVaultConfig>
	{
		public static HolyVaultConfigCategory Instance;

		protected Dictionary<(int, int), HolyVaultConfig> m_Levels;
		protected Dictionary<int, int> m_MaxLevels;

		public override System.Type ConfigType { get { return typeof(HolyVaultConfig); } }
		public override string ConfigFile { get { return "HolyVault/HolyVaultConfig"; } }

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Levels = new Dictionary<(int, int), HolyVaultConfig>();
			m_MaxLevels = new Dictionary<int, int>();
			foreach (HolyVaultConfig config in dict.Values)
			{
				m_Levels[(config.Group, config.Level)] = config;
				if (config.Level > m_MaxLevels.GetValue(config.Group))
					m_MaxLevels[config.Group] = config.Level;
			}
		}

		/// <summary>
		/// The row of a difficulty's level, or null.
		/// </summary>
		public HolyVaultConfig GetConfig(int difficulty, int level)
		{
			Initialize();
			return m_Levels.TryGetValue((difficulty, level), out var config) ? config : null;
		}

		/// <summary>
		/// The last level of a difficulty (0 without rows).
		/// </summary>
		public int GetMaxLevel(int difficulty)
		{
			Initialize();
			return m_MaxLevels.GetValue(difficulty);
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HolyVaultConfig : IConfig
	{
		protected int m_Group;
		protected int m_Level;
		protected int m_AchieveId;
		protected int m_AchieveBonus;
		protected int m_AchiveCost;
		protected int m_AchievePrice;
		protected int m_TargetUnit;
		protected int[] m_StarBuff3;
		protected int[] m_Star3Bonus;
		protected int[] m_Star6Bonus;
		protected int[] m_Star9Bonus;

		// 难度与关卡
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 成就：编号、奖励（HolyVaultAchieveConfig）、购买消耗的道具与数量
		public int AchieveId { get { Initialize(); return m_AchieveId; } protected set { m_AchieveId = value; } }
		public int AchieveBonus { get { Initialize(); return m_AchieveBonus; } protected set { m_AchieveBonus = value; } }
		public int AchiveCost { get { Initialize(); return m_AchiveCost; } protected set { m_AchiveCost = value; } }
		public int AchievePrice { get { Initialize(); return m_AchievePrice; } protected set { m_AchievePrice = value; } }
		// 第三星选项给目标单位的增益
		public int TargetUnit { get { Initialize(); return m_TargetUnit; } protected set { m_TargetUnit = value; } }
		public int[] StarBuff3 { get { Initialize(); return m_StarBuff3; } protected set { m_StarBuff3 = value; } }
		// 3/6/9星奖励：道具与数量成对（列名为推测）
		public int[] Star3Bonus { get { Initialize(); return m_Star3Bonus; } protected set { m_Star3Bonus = value; } }
		public int[] Star6Bonus { get { Initialize(); return m_Star6Bonus; } protected set { m_Star6Bonus = value; } }
		public int[] Star9Bonus { get { Initialize(); return m_Star9Bonus; } protected set { m_Star9Bonus = value; } }

		/// <summary>
		/// The attribute of a star option picked before the battle: camp 1 (enemy) reads StarBuff1 and
		/// StarValue1, camp 2 (player) StarBuff2 and StarValue2, one entry per option (1-based). An option
		/// out of range gives no attribute. Column names guessed from the caller and SpiritRealmLinkAttrConfig.
		/// </summary>
		public Dictionary<string, Fix64> GetStarBuff(int camp, int option)
		{
			var result = new Dictionary<string, Fix64>();
			string[] keys = QueryStringArrayS("StarBuff" + camp);
			Fix64[] values = QueryFix64ArrayS("StarValue" + camp);
			if (option >= 1 && option <= keys.Length && option <= values.Length && !string.IsNullOrEmpty(keys[option - 1]))
				result[keys[option - 1]] = values[option - 1];
			return result;
		}

		public List<BonusInfo> GetStar3Bonus()
		{
			return BuildBonus(Star3Bonus);
		}

		public List<BonusInfo> GetStar6Bonus()
		{
			return BuildBonus(Star6Bonus);
		}

		public List<BonusInfo> GetStar9Bonus()
		{
			return BuildBonus(Star9Bonus);
		}

		private static List<BonusInfo> BuildBonus(int[] pairs)
		{
			var result = new List<BonusInfo>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				if (pairs[i] > 0 && pairs[i + 1] > 0)
					result.Add(BonusInfo.Build(pairs[i], pairs[i + 1]));
			}
			return result;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Level = QueryInt("Level");
			AchieveId = QueryInt("AchieveId");
			AchieveBonus = QueryInt("AchieveBonus");
			AchiveCost = QueryInt("AchiveCost");
			AchievePrice = QueryInt("AchievePrice");
			TargetUnit = QueryInt("TargetUnit");
			StarBuff3 = QueryIntArrayS("StarBuff3");
			Star3Bonus = QueryIntArrayS("Star3Bonus");
			Star6Bonus = QueryIntArrayS("Star6Bonus");
			Star9Bonus = QueryIntArrayS("Star9Bonus");
			return base.Initialize();
		}
	}
}
