namespace ETModel
{
	/// <summary>
	/// The players of the dan season by guid.
	/// </summary>
	public class ZoneDanMemberContainer : AGameplayContainer
	{
		public override string DataKey => ZoneDan.SaveKey.Members;

		public ZoneDanMemberContainer(DDomain domain, DData db) : base(domain, db) { }

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new ZoneDanMember(this, index, entityDB, isDirty);
		}

		public ZoneDanMember GetMember(string guid)
		{
			return Query<ZoneDanMember>(guid);
		}

		/// <summary>
		/// A new member with the score (one already there is replaced).
		/// </summary>
		public ZoneDanMember AddMember(string guid, int score)
		{
			ZoneDanMember member = (ZoneDanMember) New(guid, null);
			member.Score = score;
			return member;
		}
	}
}
