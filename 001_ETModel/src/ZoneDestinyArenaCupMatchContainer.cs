namespace ETModel
{
	/// <summary>
	/// The cup season's vote matches by round (from 1).
	/// </summary>
	public class ZoneDestinyArenaCupMatchContainer : AGameplayContainer
	{
		public override string DataKey => ZoneDestinyArenaCup.SaveKey.VoteMatches;

		public ZoneDestinyArenaCupMatchContainer(DDomain domain, DData db) : base(domain, db) { }

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new ZoneDestinyArenaCupMatch(this, index, entityDB, isDirty);
		}

		public ZoneDestinyArenaCupMatch GetMatch(int round)
		{
			return Query<ZoneDestinyArenaCupMatch>(round.ToString());
		}

		/// <summary>
		/// The round's match from its data (one already there is replaced).
		/// </summary>
		public ZoneDestinyArenaCupMatch AddMatch(int round, DData data)
		{
			return (ZoneDestinyArenaCupMatch) New(round.ToString(), data);
		}
	}
}
