using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// The day's legion war teams by legion guid, and the same teams in match order (MatchList): by
	/// match score, highest first, then by guid, so that neighbours in the list fight each other.
	/// </summary>
	public class LegionWarTeams : DContainer
	{
		public override string DataKey => "teams";

		public List<LegionWarTeam> MatchList { get; } = new List<LegionWarTeam>();

		public LegionWarTeams(DDomain domain, DData db) : base(domain, db, false, true)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new LegionWarTeam(this, index, entityDB, isDirty);
		}

		public void RefreshMatch()
		{
			MatchList.Clear();
			foreach (LegionWarTeam team in Values)
			{
				MatchList.Add(team);
			}
			MatchList.Sort((a, b) => a.MatchScore != b.MatchScore ? b.MatchScore.CompareTo(a.MatchScore) : string.CompareOrdinal(a.Guid, b.Guid));
		}

		/// <summary>
		/// The legion's battle list: its own team and its enemy's (none on a bye), each as its data.
		/// </summary>
		public DData GetMatchList(string guid)
		{
			var mine = Query<LegionWarTeam>(guid);
			var enemy = string.IsNullOrEmpty(mine?.Enemy) ? null : Query<LegionWarTeam>(mine.Enemy);
			return new DData("mine", mine?.Export(), "enemy", enemy?.Export());
		}
	}
}
