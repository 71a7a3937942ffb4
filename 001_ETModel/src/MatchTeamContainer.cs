/*
 * A gameplay container whose default child creation builds a MatchTeamEntity tied to this
 * container, its index, data and dirty flag.
 */
namespace ETModel
{
	public class MatchTeamContainer: AGameplayContainer
	{
		public override string DataKey => "p1";

		public MatchTeamContainer(DDomain domain, DData db) : base(domain, db)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new MatchTeamEntity(this, index, entityDB, isDirty);
		}
	}
}
