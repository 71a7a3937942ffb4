using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class UnitSlotConfigCategory : ACategory<UnitSlotConfig>
	{
		public static UnitSlotConfigCategory Instance;

		private List<UnitSlotConfig> m_SortConfigs = new List<UnitSlotConfig>();

		public override void EndInit()
		{
			base.EndInit();
			m_SortConfigs = new List<UnitSlotConfig>(dict.Values);
			m_SortConfigs.Sort((a, b) => a.Id.CompareTo(b.Id));
			Instance = this;
		}

		/// <summary>
		/// Every slot, in ascending Id.
		/// </summary>
		public List<UnitSlotConfig> GetSortConfigs()
		{
			return m_SortConfigs;
		}

		public UnitType GetSlotUnitType(int slot)
		{
			return Get(slot)?.UnitType ?? 0;
		}

		public bool IsReinforcements(int slot)
		{
			return GetSlotUnitType(slot) == UnitType.Reinforcements;
		}

		/// <summary>
		/// The hero a reinforcement slot backs, 0 for none.
		/// </summary>
		public int GetHeroIndex(int slot)
		{
			return Get(slot)?.HeroIndex ?? 0;
		}

		/// <summary>
		/// How many slots that unlock by level are open at the castle level.
		/// </summary>
		public int GetUnlockCount(int level, Player player)
		{
			int count = 0;
			foreach (UnitSlotConfig config in m_SortConfigs)
			{
				if (config.SlotUnlockType == SlotUnlockType.Level && level >= config.SlotUnlockValue)
				{
					++count;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// One unit slot of a team: the unit type it takes and how it unlocks.
	/// </summary>
	public class UnitSlotConfig : IConfig
	{
		protected UnitType m_UnitType;
		protected int m_Index;
		protected int m_HeroIndex;
		protected SlotUnlockType m_SlotUnlockType;
		protected int m_SlotUnlockValue;

		public UnitType UnitType { get { Initialize(); return m_UnitType; } protected set { m_UnitType = value; } }
		// 同类槽位中的序号
		public int Index { get { Initialize(); return m_Index; } protected set { m_Index = value; } }
		// 援军槽位对应的英雄序号（列名为推测）
		public int HeroIndex { get { Initialize(); return m_HeroIndex; } protected set { m_HeroIndex = value; } }
		public SlotUnlockType SlotUnlockType { get { Initialize(); return m_SlotUnlockType; } protected set { m_SlotUnlockType = value; } }
		public int SlotUnlockValue { get { Initialize(); return m_SlotUnlockValue; } protected set { m_SlotUnlockValue = value; } }

		/// <summary>
		/// The key of a slot in a team's slot data, and back (the slot id in decimal; guessed).
		/// </summary>
		public static string KEY(int slot)
		{
			return slot.ToString();
		}

		public static int KEY(string key)
		{
			return int.Parse(key);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			UnitType = QueryEnum<UnitType>("UnitType");
			Index = QueryInt("Index");
			HeroIndex = QueryInt("HeroIndex");
			SlotUnlockType = QueryEnum<SlotUnlockType>("SlotUnlockType");
			SlotUnlockValue = QueryInt("SlotUnlockValue");
			return base.Initialize();
		}
	}
}
