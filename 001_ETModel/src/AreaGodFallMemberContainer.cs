/*
 * Stores God Fall members under AreaGodFall.SaveKey.Members and keeps a Members list ordered by
 * AreaGodFallMember.GetSortScore through SortHelper.SortQ. RefreshMembers rebuilds that list from
 * the stored entities. With init true, it also resets each member's three enemy records. NewMember
 * only creates the stored entity; AddMember puts it into the sorted list.
 */
using System.Collections.Generic;

namespace ETModel
{
	public class AreaGodFallMemberContainer : AGameplayContainer
	{
		public override string DataKey { get; } = AreaGodFall.SaveKey.Members;
        public readonly List<AreaGodFallMember> Members     = new();

		public AreaGodFallMemberContainer(DDomain domain, DData db) : base(domain, db) { }

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new AreaGodFallMember(this, index, entityDB, isDirty);
		}

		public override void Clear()
		{
			base.Clear();
			Members.Clear();
		}

		public void RefreshMembers(bool init = false)
		{
			Members.Clear();
			foreach (AreaGodFallMember member in Values)
			{
				Members.Add(member);
				if (init)
				{
					// A missing record gets a new empty DData, and an existing one is emptied in
					// place, so all three enemy slots end up present and empty.
					if (member.Enemy1 == null)
					{
						member.Enemy1 = new DData();
					}
					else
					{
						member.Enemy1.Clear();
					}
					
					if (member.Enemy2 == null)
					{
						member.Enemy2 = new DData();
					}
					else
					{
						member.Enemy2.Clear();
					}
					
					if (member.Enemy3 == null)
					{
						member.Enemy3 = new DData();
					}
					else
					{
						member.Enemy3.Clear();
					}
				}
			}

			// The list is sorted once after all members are added, not after each one.
			SortHelper.SortQ(Members, AreaGodFallMember.GetSortScore, false);
		}

		public AreaGodFallMember GetMember(string guid)
		{
			return Query(guid) as AreaGodFallMember;
		}

		public void AddMember(AreaGodFallMember member)
		{
			Members.Add(member);
			// The whole list is sorted again on each add.
			SortHelper.SortQ(Members, AreaGodFallMember.GetSortScore, false);
		}

		public void DelMember(AreaGodFallMember member)
		{
			// Only the list entry goes; the stored entity stays, so the next RefreshMembers brings
			// it back.
			Members.Remove(member);
		}

		public AreaGodFallMember NewMember(string guid, int joinState, int initScore)
		{
			return New(guid, new DData(
				"p1", joinState,
				"p2", initScore)) as AreaGodFallMember;
		}
		
		public void DelRobotMember(AreaGodFallMember member)
		{
			Members.Remove(member);
			// Unlike DelMember, this also removes the stored entity, so the member does not come
			// back on refresh.
			Remove(member.Index);
		}
	}
}
