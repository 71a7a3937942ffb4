using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// Keeps the role's void clash attack, defence and help teams as they stand now (their export, by team
		/// type) in the theme; the key "p19" and what is kept are guessed, as no file reads them.
		/// </summary>
		public static void SaveVoidClashTeams(this VoidClashBattle self)
		{
			var teams = new DData();
			foreach (TeamType type in new[] { TeamType.VoidClashAtk, TeamType.VoidClashDef, TeamType.VoidClashHelp })
			{
				TeamEns team = self.Domain.GetTeam(TeamConfig.GetTeam(type));
				if (team != null)
				{
					teams.Set(((int)type).ToString(), team.ExportInfos());
				}
			}
			self.SetData("p19", teams);
		}
	}
}
