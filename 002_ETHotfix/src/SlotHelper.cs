using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 阵位: the team slots that open as the castle levels up (UnitSlotConfig).
	/// </summary>
	public class SlotHelper : SingleComponent<SlotHelper>
	{
		/// <summary>
		/// The slots that unlock by level above beforeLevel up to level, in ascending Id.
		/// </summary>
		public List<UnitSlotConfig> GetLevelConfigs(int beforeLevel, int level)
		{
			List<UnitSlotConfig> configs = new List<UnitSlotConfig>();
			foreach (UnitSlotConfig config in UnitSlotConfigCategory.Instance.GetSortConfigs())
			{
				if (config.SlotUnlockType == SlotUnlockType.Level && config.SlotUnlockValue > beforeLevel && config.SlotUnlockValue <= level)
				{
					configs.Add(config);
				}
			}
			return configs;
		}

		/// <summary>
		/// The castle's step (its look and animations): how many slots its level has opened. The
		/// castle's unit id doesn't change it.
		/// </summary>
		public int GetSlotStep(int level, int unitId)
		{
			return this.GetLevelConfigs(0, level).Count;
		}
	}
}
