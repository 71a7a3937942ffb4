/*
 * Declares the rank operations the area server offers for the dists of its play services. Every
 * call names a board by its sub type and the rank date it is kept under, so boards of different
 * dates stay apart. Entries can be written one at a time, in batches keyed by guid, or as parallel
 * lists, and read by guid, by rank, by rank range, by score range, or around a guid.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A ranking board kept by the area (region) server for the dists of its play services.
    /// </summary>
    public interface IAreaRankHandler
    {
        ETTask<bool> TryInsertAreaAsync(int subType, string guid, long score, long rankDate, long joinTime);
        ETTask<bool> TryInsertAreaAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime);
        ETTask<bool> TryInsertAreaAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime);
        /// <summary>
        /// The three lists pair up by position: each guid goes with the score and join time at the
        /// same index.
        /// </summary>
        ETTask<bool> TryInsertAreaAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes);
        /// <summary>
        /// Gives back a long where the inserts give a bool.
        /// </summary>
        ETTask<long> TryIncrementAreaAsync(int subType, string guid, long score, long rankDate, long joinTime);
        ETTask<bool> DeleteAreaAsync(int subType, string guid, long rankDate);
        ETTask<bool> DropAreaAsync(int subType, long rankDate);
        ETTask<int> CountAreaAsync(int subType, long rankDate);
        ETTask<int> TruncateAreaAsync(int subType, int capacity, long rankDate);
        /// <summary>
        /// The raw forms share one shape, a guid-to-double map, so what GetRawAreaAsync returns can
        /// be passed to InsertRawAreaAsync.
        /// </summary>
        ETTask<IDictionary<string, double>> GetRawAreaAsync(int subType, int fromRank, int count, long rankDate);
        ETTask<int> InsertRawAreaAsync(int subType, IDictionary<string, double> scores, long rankDate);
        ETTask<IRankEntry> QueryAreaAsync(int subType, string guid, long rankDate, bool withMember);
        ETTask<IRankEntry> QueryAreaAsync(int subType, int rank, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryAreaAsync(int subType, int from, int to, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryAreaByScoreAsync(int subType, long from, long to, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryAreaAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember);
        /// <summary>
        /// Takes one RankMember or an array of them.
        /// </summary>
        ETTask ResolveAsync(int subType, RankMember member);
        ETTask ResolveAsync(int subType, RankMember[] members);
        /// <summary>The sub type the board is kept under for a play service's sub type.</summary>
        int BuildSubType(IPlayServiceProxy handler, int subType);
    }
}
