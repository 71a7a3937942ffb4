using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// The players of the cup season by guid, found also by their number; Ranks is the order the
	/// cup system last ranked them in.
	/// </summary>
	public class ZoneDestinyArenaCupMemberContainer : AGameplayContainer
	{
		private readonly Dictionary<int, ZoneDestinyArenaCupMember> m_ByNo = new Dictionary<int, ZoneDestinyArenaCupMember>();

		public override string DataKey => ZoneDestinyArenaCup.SaveKey.Members;

		public List<ZoneDestinyArenaCupMember> Ranks { get; } = new List<ZoneDestinyArenaCupMember>();

		public ZoneDestinyArenaCupMemberContainer(DDomain domain, DData db) : base(domain, db)
		{
			RefreshMembers();
		}

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new ZoneDestinyArenaCupMember(this, index, entityDB, isDirty);
		}

		public ZoneDestinyArenaCupMember GetMember(string guid)
		{
			return Query<ZoneDestinyArenaCupMember>(guid);
		}

		public ZoneDestinyArenaCupMember GetMember(int no)
		{
			return m_ByNo.TryGetValue(no, out var member) ? member : null;
		}

		/// <summary>
		/// A new member with its number and score (one already there is replaced); found by its
		/// number after RefreshMembers.
		/// </summary>
		public ZoneDestinyArenaCupMember AddMember(string guid, int no, int score)
		{
			ZoneDestinyArenaCupMember member = (ZoneDestinyArenaCupMember) New(guid, null);
			member.No = no;
			member.Score = score;
			return member;
		}

		/// <summary>
		/// Indexes the members by number again.
		/// </summary>
		public void RefreshMembers()
		{
			m_ByNo.Clear();
			foreach (ZoneDestinyArenaCupMember member in Values)
			{
				m_ByNo[member.No] = member;
			}
		}

		public override void Clear()
		{
			base.Clear();
			m_ByNo.Clear();
			Ranks.Clear();
		}
	}
}
