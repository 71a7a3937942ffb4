using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public partial class TaskDailyRewardConfig
	{
		/// <summary>
		/// The append bonuses whose condition the player has reached (a FinishTaskCondition record).
		/// </summary>
		public List<BonusInfo> GetAppendBonus(Player player)
		{
			var result = new List<BonusInfo>();
			for (int i = 0; i + 3 < AppendBonus.Length; i += 4)
			{
				if (AppendBonus[i + 3] <= 0)
					continue;
				if (player.Role.HasRecord(RecordKey.FinishTaskCondition, TaskAppendBonus.BuildKey(AppendBonus[i], AppendBonus[i + 1])))
					result.Add(BonusInfo.Build(AppendBonus[i + 2], AppendBonus[i + 3]));
			}
			return result;
		}
	}
}
