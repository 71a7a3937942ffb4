/*
 * Holds a role's legion-cup voting state under "zonelegioncup": a version, vote coin and round,
 * and three yes/no switches stored as 1 or 0. Per-round vote values are kept two ways, under a key
 * built by KEY from the round and in a FragmentValue32 indexed by round.
 */
using System;

namespace ETModel
{
    public class LegionCupRoleInfo : IRoleObject
    {
        public override string DataKey
        {
            get { return "zonelegioncup"; }
        }

        public long Version
        {
            get { return GetLong("ver", 0); }
            set { SetLong("ver", value); }
        }

        public int VoteCoin
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public int VoteRound
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        public bool CanJoin
        {
            // Any positive stored value reads as true, and the setter only writes 1 or 0;
            // CanWorship and IsBalanced follow the same rule.
            get { return GetInt("p3", 0) > 0; }
            set { SetInt("p3", value ? 1 : 0); }
        }

        public bool CanWorship
        {
            get { return GetInt("p4", 0) > 0; }
            set { SetInt("p4", value ? 1 : 0); }
        }

        public bool IsBalanced
        {
            get { return GetInt("p5", 0) > 0; }
            set { SetInt("p5", value ? 1 : 0); }
        }


        /// <summary>
        /// Unlike the other role objects, db defaults to null here, so callers may construct it
        /// without passing a record.
        /// </summary>
        public LegionCupRoleInfo(DDomain domain, DData db = null) : base(domain, db, true, true)
        {
        }

        public int GetVoteValue(int round)
        {
            // Returns 0 when nothing is stored under the key for that round.
            return GetInt(KEY(round), 0);
        }

        public void SetVoteValue(int round, int value)
        {
            SetInt(KEY(round), value);
        }

        private static FragmentValue32 s_VoteRecord = new FragmentValue32("0a", 2);

        public void SetVote(int round, int value)
        {
            // Writes the round's slot in s_VoteRecord; read it back with GetVote, which uses the
            // same store.
            s_VoteRecord.Set(this, round, value);
        }

        public int GetVote(int round)
        {
            return s_VoteRecord.Get(this, round);
        }
    }
}
