/*
 * Stores camp-war members under data key "p4" and builds three lookup indexes from them: members
 * by faction, members by Dist, and member guids by faction and then Dist. RefreshMembers clears
 * and rebuilds all three, then sorts each faction's list by No with Guid as tie-breaker. NewMember
 * and the member setters do not touch the indexes, so RefreshMembers must run after a load and
 * after any change to FactionId, Dist or No. The getters return the live index lists.
 */
using System.Collections.Generic;

namespace ETModel
{
	public class AreaCampWarMemberContainer : AGameplayContainer
	{
		public override string DataKey => "p4";

		/// <summary>
		/// The entities, as members.
		/// </summary>
		public new IEnumerable<AreaCampWarMember> Values => System.Linq.Enumerable.Cast<AreaCampWarMember>(base.Values);
		
		public readonly Dictionary<int, List<AreaCampWarMember>> FactionMembers = new();
		public readonly Dictionary<int, List<AreaCampWarMember>> DistMembers = new();
		/// <summary>
		/// Holds guids, not entities, and only for members whose FactionId and Dist are both
		/// greater than 0.
		/// </summary>
		public readonly Dictionary<int, Dictionary<int, List<string>>> FactionDistMemberGuids = new();

		public AreaCampWarMemberContainer(DDomain domain, DData db) : base(domain, db) { }

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new AreaCampWarMember(this, index, entityDB, isDirty);
		}

		public override void Clear()
		{
			base.Clear();
			FactionMembers.Clear();
			DistMembers.Clear();
			FactionDistMemberGuids.Clear();
		}

		public void RefreshMembers()
		{
			FactionMembers.Clear();
			DistMembers.Clear();
			FactionDistMemberGuids.Clear();
			foreach (AreaCampWarMember member in Values)
			{
				AddMemberIndexes(member);
			}

			foreach (var members in FactionMembers.Values)
			{
				// The ordinal Guid tie-break makes the order fixed. For example, (No 2, "b"), (No
				// 2, "a") and (No 1, "c") sort to c, a, b.
				members.Sort((left, right) =>
				{
					var noCompare = left.No.CompareTo(right.No);
					return noCompare != 0 ? noCompare : string.CompareOrdinal(left.Guid, right.Guid);
				});
			}
		}

		private void AddMemberIndexes(AreaCampWarMember member)
		{
			if (member == null)
				return;

			// Members with FactionId 0 or less are left out of both faction indexes but can still
			// go into DistMembers.
			if (member.FactionId > 0)
			{
				var factionId = member.FactionId;
				if (!FactionMembers.TryGetValue(factionId, out var factionMembers))
				{
					factionMembers = new List<AreaCampWarMember>();
					FactionMembers[factionId] = factionMembers;
				}

				factionMembers.Add(member);

				if (member.Dist > 0)
				{
					if (!FactionDistMemberGuids.TryGetValue(factionId, out var distGuidMap))
					{
						distGuidMap = new Dictionary<int, List<string>>();
						FactionDistMemberGuids[factionId] = distGuidMap;
					}

					if (!distGuidMap.TryGetValue(member.Dist, out var guids))
					{
						guids = new List<string>();
						distGuidMap[member.Dist] = guids;
					}

					guids.Add(member.Guid);
				}
			}

			// The Dist index does not depend on faction, so FactionId 0 with Dist 5 is listed only
			// under Dist 5.
			if (member.Dist > 0)
			{
				if (!DistMembers.TryGetValue(member.Dist, out var distMembers))
				{
					distMembers = new List<AreaCampWarMember>();
					DistMembers[member.Dist] = distMembers;
				}

				distMembers.Add(member);
			}
		}

		public AreaCampWarMember GetMember(string guid)
		{
			return Query(guid) as AreaCampWarMember;
		}

		public List<AreaCampWarMember> GetFactionMembers(int factionId)
		{
			// Missing factions get a new list that is not stored, so adding to it changes no
			// index. An existing faction's list is the live index.
			return FactionMembers.TryGetValue(factionId, out var members)
				? members
				: new List<AreaCampWarMember>();
		}

		public List<AreaCampWarMember> GetDistMembers(int dist)
		{
			// Works like GetFactionMembers but uses DistMembers.
			return DistMembers.TryGetValue(dist, out var members)
				? members
				: new List<AreaCampWarMember>();
		}

		/// <summary>
		/// Only the two token counts are written. The new member is not indexed until
		/// RefreshMembers runs.
		/// </summary>
		public AreaCampWarMember NewMember(string guid, int attackToken, int moveToken)
		{
			return New(guid, new DData(
				"p13", attackToken,
				"p14", moveToken)) as AreaCampWarMember;
		}
	}
}
