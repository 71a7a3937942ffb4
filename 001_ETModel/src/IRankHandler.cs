/*
 * Declares the operations every ranking board offers. Each is addressed by a sub type and a rank
 * date, and every call returns an ETTask to await. Inserts can come in four forms: one guid and
 * score, string-keyed dictionaries of int or long scores, separate guid, score and join-time
 * lists, or a Role. Reads can be by guid, by rank, by a range of ranks or scores, or around a
 * guid.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A ranking board of one type (in the dist, the zone or the area, as IsDistKind/IsZoneKind
    /// tell): inserts scores and answers ranks, by sub type and rank date.
    /// </summary>
    public interface IRankHandler
    {
        int Type { get; }
        bool IsDistKind { get; }
        bool IsZoneKind { get; }

        ETTask<bool> TryInsertAsync(int subType, string guid, long score, long rankDate, long joinTime);
        ETTask<bool> TryInsertAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime);
        ETTask<bool> TryInsertAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime);
        /// <summary>
        /// Unlike the other inserts, this one takes join times as int, in a list beside the guids
        /// and scores, and the rank date comes before the lists.
        /// </summary>
        ETTask<bool> TryInsertAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes);
        ETTask<bool> TryInsertAsync(Role role, int subType, long score, long rankDate, long joinTime);
        ETTask<long> TryIncrementAsync(int subType, string guid, long score, long rankDate, long joinTime);
        ETTask<bool> DeleteAsync(int subType, string guid, long rankDate);
        ETTask<bool> DropAsync(int subType, long rankDate);
        ETTask<int> CountAsync(int subType, long rankDate);
        ETTask<int> TruncateAsync(int subType, int capacity, long rankDate);
        /// <summary>
        /// Scores come back as double in a string-keyed dictionary, rather than as rank entries.
        /// </summary>
        ETTask<IDictionary<string, double>> GetRawAsync(int subType, int fromRank, int count, long rankDate);
        ETTask<IRankEntry> QueryAsync(int subType, string guid, long rankDate, bool withMember);
        ETTask<IRankEntry> QueryAsync(int subType, int rank, long rankDate, bool withMember);
        /// <summary>
        /// Takes a from and a to rank, while QueryRangeAsync takes a start and a count.
        /// </summary>
        ETTask<IEnumerable<IRankEntry>> QueryAsync(int subType, int from, int to, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int subType, long from, long to, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember);
        /// <summary>
        /// QueryRangeAsync and QueryTopAsync answer with a DData and take a string me, which the
        /// queries that return entries do not.
        /// </summary>
        ETTask<DData> QueryRangeAsync(int subType, int from, int count, long rankDate, string me);
        ETTask<DData> QueryTopAsync(int subType, int count, long rankDate, string me);
        ETTask ResolveAsync(int subType, RankMember member);
        ETTask ResolveAsync(int subType, RankMember[] members);
        ETTask TryBalanceAsync(int subType, long rankDate, long balanceTime, IEnumerable<RankRecord> list, int balanceType);
        ETTask TryUnlockAsync(Role role);
        /// <summary>
        /// Copies count entries into another handler, which may use a different sub type and rank
        /// date, and returns an int.
        /// </summary>
        ETTask<int> CopyToAsync(int subType, long rankDate, IRankHandler toHandler, int toSubType, long toRankDate, int count);
    }
}
