using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public partial class LevelHelper
	{
		/// <summary>
		/// The level's enemy entries whose unit is a boss (UnitType.Boss), as the level's pass counts
		/// its killed bosses; teams are left out.
		/// </summary>
		public List<LevelDetailConfig> GetLevelBossDetails(int chapter, int level)
		{
			List<LevelDetailConfig> details = new List<LevelDetailConfig>();
			LevelConfig config = this.GetLevel(chapter, level);
			if (config?.Detail == null)
			{
				return details;
			}

			foreach (int id in config.Detail)
			{
				LevelDetailConfig detail = this.GetDetail(chapter, id);
				if (detail == null || detail.IsTeam)
				{
					continue;
				}

				if (UnitConfigCategory.Instance.Get(detail.UnitID)?.UnitType == UnitType.Boss)
				{
					details.Add(detail);
				}
			}

			return details;
		}
	}
}
