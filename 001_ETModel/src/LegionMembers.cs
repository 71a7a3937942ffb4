/*
 * Keeps a legion's member container together with an index from zone id to member indexes. The
 * index is updated as members are added or removed, and RefreshZones rebuilds it in full.
 * OtherDists holds every indexed zone other than App.DistId, and HasCross is true when it has any
 * entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace ETModel
{
    public class LegionMembers : ILegionContainer
    {
        public override string DataKey { get { return "m"; } }

        public Dictionary<int, HashSet<string>> ZoneMembers = new Dictionary<int, HashSet<string>>();
        public HashSet<int> OtherDists = new HashSet<int>();
        public LegionMembers(DDomain domain, DData db, bool isDirty = true, bool fromDomain = true) : base(domain, db, isDirty, fromDomain)
        {
        }

        public bool HasCross
        {
            get
            {
                return OtherDists.Count > 0;
            }
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new LegionMember(this, index, entityDB, true);
        }

        /// <summary>
        /// Routes additions and removals of LegionMember entries into the zone index; other entity
        /// types are ignored.
        /// </summary>
        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            if(entity is LegionMember member)
            {
                if (isRemove)
                {
                    DelDistMember(member);
                }
                else
                {
                    AddDistMember(member);
                }
            }
        }

        /// <summary>
        /// Example: with App.DistId 5, adding a member in zone 7 creates ZoneMembers[7] holding its
        /// index and puts 7 into OtherDists, so HasCross turns true.
        /// </summary>
        protected void AddDistMember(LegionMember member)
        {
            var zoneId = member.Dist;
            if (!ZoneMembers.TryGetValue(zoneId, out var hash))
            {
                hash = new HashSet<string>();
                ZoneMembers.Add(zoneId, hash);

                if (zoneId != App.DistId) OtherDists.Add(zoneId);
            }
            hash.Add(member.Index);
        }
        /// <summary>
        /// Looks up the zone from member.Dist at removal time, so if Dist changed while the member
        /// was indexed, the old entry stays until RefreshZones runs. An emptied zone is dropped
        /// from both collections.
        /// </summary>
        protected void DelDistMember(LegionMember member)
        {
            var zoneId = member.Dist;
            if (ZoneMembers.TryGetValue(zoneId, out var hash))
            {
                hash.Remove(member.Index);

                if (hash.Count == 0)
                {
                    OtherDists.Remove(zoneId);
                    ZoneMembers.Remove(zoneId);
                }
            }
        }

        public void RefreshZones()
        {
            OtherDists.Clear();
            ZoneMembers.Clear();
            foreach (LegionMember member in Values)
            {
                AddDistMember(member);
            }
        }


        /// <summary>
        /// Returns the live set itself, not a copy, or null for a zone with no members.
        /// </summary>
        public HashSet<string> GetDistMembers(int dist)
        {
            if (ZoneMembers.TryGetValue(dist, out var hash))
            {
                return hash;
            }
            return null;
        }

    }
}
