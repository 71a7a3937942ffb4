using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// The data of the zone's 军团战 (legion war), kept in the zone's redis under its name (guessed):
	/// the teams under "teams" and the strongholds under "points" (keys guessed).
	/// </summary>
	public class ZoneLegionWar : ZoneGameplayDomain
	{
		public ZoneLegionWarTeams Teams { get; private set; }

		public ZoneLegionWarPoints Points { get; private set; }

		public ZoneLegionWar()
			: base("ZoneLegionWar") { }

		protected override void Import(DData data)
		{
			Teams = AddDContainer(new ZoneLegionWarTeams(this, data));
			Points = AddDContainer(new ZoneLegionWarPoints(this, data));
		}

		public LegionWarTeam GetTeam(string guid)
		{
			return Teams.Query<LegionWarTeam>(guid);
		}

		public LegionWarPoint GetPoint(string guid)
		{
			return Points.Query<LegionWarPoint>(guid);
		}

		/// <summary>
		/// The strongholds the legion holds.
		/// </summary>
		public List<LegionWarPoint> GetPoints(string legion)
		{
			var list = new List<LegionWarPoint>();
			foreach (LegionWarPoint point in Points.Values)
			{
				if (point.Legion == legion) list.Add(point);
			}
			return list;
		}
	}

	public class ZoneLegionWarTeams : DContainer
	{
		public override string DataKey => "teams";

		public ZoneLegionWarTeams(DDomain domain, DData db) : base(domain, db, false, true)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new LegionWarTeam(this, index, entityDB, isDirty);
		}
	}

	public class ZoneLegionWarPoints : DContainer
	{
		public override string DataKey => "points";

		public ZoneLegionWarPoints(DDomain domain, DData db) : base(domain, db, false, true)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new LegionWarPoint(this, index, entityDB, isDirty);
		}
	}
}
