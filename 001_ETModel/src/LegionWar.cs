namespace ETModel
{
	/// <summary>
	/// The data of a dist's 军团战 (legion war), kept in the dist's hash "LegionWar": the profile (season
	/// version and state) under "p1", the week's scores under "p2" and the day's teams under "teams"
	/// (key guessed, as in ZoneLegionWar).
	/// </summary>
	public class LegionWar : GameplayDomain
	{
		public LegionWarProfile Profile { get; private set; }

		public LegionWarWeeklyScore Scores { get; private set; }

		public LegionWarTeams Teams { get; private set; }

		public LegionWar()
			: base("LegionWar") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject(new LegionWarProfile(this, data));
			Scores = AddDObject(new LegionWarWeeklyScore(this, data));
			Teams = AddDContainer(new LegionWarTeams(this, data));
		}

		public int TeamCount => Teams.Count;

		public LegionWarTeam GetTeam(string guid)
		{
			return Teams.Query<LegionWarTeam>(guid);
		}

		/// <summary>
		/// Whether the legion has a team in today's war.
		/// </summary>
		public bool IsJoin(string guid)
		{
			return Teams.Contains(guid);
		}
	}
}
