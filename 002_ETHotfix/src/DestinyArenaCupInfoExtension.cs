/*
 * Reads cup vote and match data from a DData tree, with each accessor querying one fixed key. A
 * null receiver gives null for nested data, and 0 or an empty array for numbers and int lists.
 * Because of this, lookups such as data.GetGroups().GetGroup(1) can be chained without checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static class DestinyArenaCupInfoExtension
    {
        public static DData[] GetVoteDatas(this DData data)
        {
            // The key is first read as a DData array, then through the generic typed array query.
            // Both reads give null when the key is absent or data is null.
            return data?.QueryDataArray("datas") ?? data?.QueryArray<DData>("datas");
        }

        public static DData[] GetVoteRoles(this DData data)
        {
            return data?.QueryDataArray("roles") ?? data?.QueryArray<DData>("roles");
        }

        public static int[] GetVoteCandidates(this DData data)
        {
            return data?.QueryIntArray("voteCandidates") ?? Array.Empty<int>();
        }

        public static int[] GetVoteTop3(this DData data)
        {
            // The top3 key is used when voteTop3 is missing.
            return data?.QueryIntArray("voteTop3") ?? data?.QueryIntArray("top3") ?? Array.Empty<int>();
        }

        public static int[] GetVoteTargets(this DData data)
        {
            return data?.QueryIntArray("targets") ?? Array.Empty<int>();
        }

        public static int[] GetVoteIndexList(this DData data)
        {
            return data?.QueryIntArray("list") ?? Array.Empty<int>();
        }

        public static DData GetGroups(this DData data)
        {
            return data?.QueryData("groups");
        }

        public static int[] GetGroup(this DData data, int group)
        {
            // Group lists are keyed by DDomain.KEY(group), not by a literal string.
            return data?.QueryIntArray(DDomain.KEY(group)) ?? Array.Empty<int>();
        }


        public static Dictionary<int, DData> GetMembers(this DData data)
        {
            // The as-cast gives null, not an exception, when members is missing or stored as
            // another type.
            return data?.Query("members") as Dictionary<int, DData>;
        }
        
        public static DData GetMember(this DData data, int no)
        {
            // A null data passes through GetMembers, which handles null itself, and the ?. then
            // yields null.
            return data.GetMembers()?.GetValue(no);
        }

        public static long GetSeed(this DData data)
        {
            return data?.QueryLong("seed") ?? 0L;
        }

        public static int GetWin(this DData data)
        {
            return data?.QueryInt("win") ?? 0;
        }
        public static int GetGroupIndex(this DData data)
        {
            return data?.QueryInt("group") ?? 0;
        }
        public static int GetMatchIndex(this DData data)
        {
            return data?.QueryInt("index") ?? 0;
        }
        public static DData GetRole1(this DData data)
        {
            return data?.QueryData("role1");
        }
        public static DData GetRole2(this DData data)
        {
            return data?.QueryData("role2");
        }
        public static DData GetTeam1(this DData data)
        {
            return data?.QueryData("team1");
        }
        public static DData GetTeam2(this DData data)
        {
            return data?.QueryData("team2");
        }
        public static long GetPower1(this DData data)
        {
            return data?.QueryLong("power1") ?? 0L;
        }
        public static long GetPower2(this DData data)
        {
            return data?.QueryLong("power2") ?? 0L;
        }
    }
}
