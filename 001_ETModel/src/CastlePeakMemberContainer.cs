/*
 * Members are stored by guid in the base container and indexed again in Regions by place.
 * AddMember creates a member and indexes it, and RefreshMembers rebuilds the index from all
 * members. A member's entry is keyed by its Region and Score when indexed, so changing either
 * needs DelRegion before and AddRegion after.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The peak's members by guid, and by their place (region and score) in Regions.
    /// </summary>
    public class CastlePeakMemberContainer : AGameplayContainer
    {
        public override string DataKey => CastlePeak.SaveKey.Members;

        /// <summary>
        /// Keyed by CastlePeakMember.BuildIndex and holding one member per place; region 2, score 5
        /// gives (2 &lt;&lt; 32) | 5 = 8589934597.
        /// </summary>
        public readonly Dictionary<long, CastlePeakMember> Regions = new Dictionary<long, CastlePeakMember>();

        public CastlePeakMemberContainer(DDomain domain, DData db) : base(domain, db)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new CastlePeakMember(this, index, entityDB, isDirty);
        }

        public override void Clear()
        {
            base.Clear();
            // Cleared with the base so no place still finds a member the container no longer
            // holds.
            this.Regions.Clear();
        }

        public void RefreshMembers()
        {
            // Cleared first, so places only of dropped members don't stay.
            this.Regions.Clear();
            foreach (CastlePeakMember member in Values)
            {
                this.AddRegion(member);
            }
        }

        public CastlePeakMember GetMember(string guid)
        {
            return Query(guid) as CastlePeakMember;
        }

        public CastlePeakMember GetMember(int region, int score)
        {
            return this.Regions.TryGetValue(CastlePeakMember.BuildIndex(region, score), out CastlePeakMember member)? member : null;
        }

        public CastlePeakMember AddMember(string guid, int region, int score)
        {
            CastlePeakMember member = New(guid, new DData("p1", region, "p2", score)) as CastlePeakMember;
            this.AddRegion(member);
            return member;
        }

        /// <summary>
        /// The last member put at a place is the one found there.
        /// </summary>
        public void AddRegion(CastlePeakMember member)
        {
            this.Regions[CastlePeakMember.BuildIndex(member.Region, member.Score)] = member;
        }

        public void DelRegion(CastlePeakMember member)
        {
            // Built from the member's current Region and Score, so this must run before they
            // change.
            long index = CastlePeakMember.BuildIndex(member.Region, member.Score);
            // Removing only when the place still holds this member keeps a later member put there.
            if (this.Regions.TryGetValue(index, out CastlePeakMember held) && held == member)
            {
                this.Regions.Remove(index);
            }
        }
    }
}
