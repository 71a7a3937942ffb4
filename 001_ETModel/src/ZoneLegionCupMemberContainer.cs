using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// The legions of the zone's legion cup, by guid (kept under "members", guessed).
	/// </summary>
	public class ZoneLegionCupMemberContainer : AGameplayContainer
	{
		public override string DataKey => "members";

		/// <summary>
		/// The entities, as members.
		/// </summary>
		public new IEnumerable<ZoneLegionCupMember> Values => System.Linq.Enumerable.Cast<ZoneLegionCupMember>(base.Values);

		public ZoneLegionCupMemberContainer(DDomain domain, DData db) : base(domain, db)
		{
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new ZoneLegionCupMember(this, index, entityDB, isDirty);
		}
	}
}
