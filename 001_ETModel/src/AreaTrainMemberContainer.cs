/*
 * Stores training members under AreaTrain.SaveKey.Members and builds several indexes from them:
 * Camps counts non-robot members per camp, TrainList holds non-robot members with Time above 0
 * sorted by GetSortScore, RobotList holds robot members with Time above 0, and Members maps
 * BuildIndex(camp, seat) to the seated member. Robots are told apart by RadixHelper.IsRobot on the
 * Guid. RefreshMembers rebuilds every index from storage. The Add/Del/New methods each update only
 * some of the indexes, as their comments say, so callers must pair them.
 */
using System.Collections.Generic;

namespace ETModel
{
	public class AreaTrainMemberContainer : AGameplayContainer
	{
		public override string DataKey { get; } = AreaTrain.SaveKey.Members;
		
		/// <summary>
		/// The starting capacity of 163 only sizes the table; it is not a limit.
		/// </summary>
		public readonly Dictionary<int, AreaTrainMember> Members = new Dictionary<int, AreaTrainMember>(10 * 16 + 3);
		/// <summary>
		/// Maps camp to member count and counts only non-robot members, including those whose Time
		/// is 0.
		/// </summary>
		public readonly Dictionary<int, int> Camps = new Dictionary<int, int>();
		public readonly List<AreaTrainMember> TrainList = new List<AreaTrainMember>(256);
		public readonly List<AreaTrainMember> RobotList = new List<AreaTrainMember>(256);

		public AreaTrainMemberContainer(DDomain domain, DData db) : base(domain, db) { }

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new AreaTrainMember(this, index, entityDB, isDirty);
		}

		public override void Clear()
		{
			base.Clear();
			Camps.Clear();
			Members.Clear();
			TrainList.Clear();
			RobotList.Clear();
		}

		public void RefreshMembers()
		{
			this.Camps.Clear();
			this.Members.Clear();
			this.TrainList.Clear();
			this.RobotList.Clear();
			foreach (AreaTrainMember member in Values)
			{
                // Robots never add to camp counts, whether or not they have a Time.
                if (!RadixHelper.IsRobot(member.Guid))
                    CollectionHelper.AddValue(this.Camps, member.Camp, 1);

                // Members with Time 0 are counted in their camp but get no list entry and no seat.
                if (member.Time > 0)
                {
                    if (!RadixHelper.IsRobot(member.Guid))
                    {
                        this.TrainList.Add(member);
                    }
                    else
                    {
                        this.RobotList.Add(member);
                    }
                    var seat = member.Seat;
                    if (seat > 0)
                        this.Members.Add(AreaTrainMember.BuildIndex(member.Camp, seat), member);
				}
			}
			// Only TrainList is sorted; RobotList keeps storage order.
			SortHelper.SortQ(this.TrainList, AreaTrainMember.GetSortScore, true);
		}

		public AreaTrainMember GetMember(string guid)
		{
			return Query(guid) as AreaTrainMember;
		}

		public AreaTrainMember GetMember(int camp, int seat)
		{
			var id = AreaTrainMember.BuildIndex(camp, seat);
			if (this.Members.TryGetValue(id, out var member))
			{
				return member;
			}

			return null;
		}

		/// <summary>
		/// TrainList and the seat index are updated, but Camps is not. The caller must keep its
		/// count right, which NewMember already does.
		/// </summary>
		public void AddMember(AreaTrainMember member)
		{
			this.TrainList.Add(member);
			SortHelper.SortQ(this.TrainList, AreaTrainMember.GetSortScore, true);
			var seat = member.Seat;
			if (seat > 0)
				this.Members.Add(AreaTrainMember.BuildIndex(member.Camp, seat), member);
		}

		/// <summary>
		/// The stored entity and the Camps count are left as they are.
		/// </summary>
		public void DelMember(AreaTrainMember member)
		{
			this.TrainList.Remove(member);
			var seat = member.Seat;
			if (seat > 0)
				this.Members.Remove(AreaTrainMember.BuildIndex(member.Camp, seat));
		}

		/// <summary>
		/// Only the seat index is cleared; the member stays in TrainList and in storage.
		/// </summary>
		public void DelMember(int camp, int seat)
		{
			if (seat > 0)
				this.Members.Remove(AreaTrainMember.BuildIndex(camp, seat));
		}

		/// <summary>
		/// This is the number of camps with an entry plus one. For example, entries for camps 1 and
		/// 2 give 3.
		/// </summary>
		public int GetNextCamp()
		{
			return (this.Camps.Count + 1);
		}

		/// <summary>
		/// An empty Camps gives 1, so the result is never 0.
		/// </summary>
		public int GetCurrCamp()
		{
			var count = this.Camps.Count;
			if (count == 0)
				count++;
			return count;
		}

		/// <summary>
		/// A camp with no entry gives 0.
		/// </summary>
		public int GetCampNum(int camp)
		{
			if (this.Camps.Count > 0)
			{
				return this.Camps.TryGetValue(camp, out var num) ? num : 0;
			}

			return 0;
		}

        /// <summary>
        /// Only the Camps counts and Camp change. The Members entry stays keyed by the old camp,
        /// and TrainList is untouched.
        /// </summary>
        public void SwitchCamp(AreaTrainMember member, int to)
        {
            CollectionHelper.AddValue(this.Camps, member.Camp, -1);
            CollectionHelper.AddValue(this.Camps, to, 1);
            member.Camp = to;
        }

        public AreaTrainMember NewMember(string guid, int camp)
		{
            // The camp is counted at once. The member joins no list or seat index until AddMember
            // runs.
            var member = New(guid, new DData("p1", camp)) as AreaTrainMember;
            CollectionHelper.AddValue(this.Camps, camp, 1);
            return member;
        }
        /// <summary>
        /// Unlike NewMember, this leaves Camps unchanged, in line with RefreshMembers, which never
        /// counts robots.
        /// </summary>
        public AreaTrainMember NewRobotMember(string guid, int camp)
        {
            return New(guid, new DData("p1", camp)) as AreaTrainMember;
        }

        public void AddRobotMember(AreaTrainMember member)
        {
            this.RobotList.Add(member);
            // Unlike AddMember, the seat key is added even when Seat is 0 or less, and Add throws
            // if the key is taken.
            this.Members.Add(AreaTrainMember.BuildIndex(member.Camp, member.Seat), member);
        }

        public void DelRobotMember(AreaTrainMember member)
        {
            this.RobotList.Remove(member);
            this.Members.Remove(AreaTrainMember.BuildIndex(member.Camp, member.Seat));
            // The robot is removed from its list, from the seat index and from storage.
            this.Remove(member.Index);
        }
    }
}
