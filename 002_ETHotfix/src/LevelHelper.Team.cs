using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rest of LevelHelper: a level's enemy team, built as the battle block's BattleHelper builds
	/// a TeamConfig team.
	/// </summary>
	public partial class LevelHelper
	{
		/// <summary>
		/// The enemy team of a level whose entry is a team (IsTeam: a TeamConfig row), in the shape
		/// CreateTeamByConfig builds: a Cemetery team with the row's slots at the entry's level, under
		/// "team" as every team db the battle's CreateTeam reads (BaseBattleField.GetTeamDb).
		/// Null when the level or such an entry is missing.
		/// </summary>
		public DData GetLevelTeam(LevelConfig levelConfig)
		{
			if (levelConfig == null)
			{
				return null;
			}
			foreach (int detailId in levelConfig.Detail)
			{
				LevelDetailConfig detail = LevelDetailConfigCategory.Instance.Get(detailId);
				if (detail == null || !detail.IsTeam)
				{
					continue;
				}
				TeamConfig teamConfig = TeamConfigCategory.Instance.Get(detail.UnitID);
				if (teamConfig == null)
				{
					return null;
				}
				DData teamData = new DData();
				teamData.Set("TeamType", TeamType.Cemetery);
				teamData.Set("SlotInfos", BattleHelper.ExchangeDb(teamConfig, detail.Level));
				return new DData("team", teamData);
			}
			return null;
		}
	}
}
