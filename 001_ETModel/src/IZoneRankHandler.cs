/*
 * Extends a ranking board with a second, zone-level set of operations. Each Zone-suffixed method
 * mirrors the IRankHandler method of the same base name and parameters. The Role insert, the range
 * and top queries, resolving, balancing and unlocking have no zone counterpart. Beyond the mirror,
 * it adds a raw zone insert, a copy through a RedisProxyComponent and a merge from a
 * CrossServerConfig.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A ranking board kept by the zone (cross server) for its dists; a board of its own type as well.
    /// </summary>
    public interface IZoneRankHandler : IRankHandler
    {
        ETTask<bool> TryInsertZoneAsync(int subType, string guid, long score, long rankDate, long joinTime);
        ETTask<bool> TryInsertZoneAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime);
        ETTask<bool> TryInsertZoneAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime);
        ETTask<bool> TryInsertZoneAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes);
        ETTask<long> TryIncrementZoneAsync(int subType, string guid, long score, long rankDate, long joinTime);
        ETTask<bool> DeleteZoneAsync(int subType, string guid, long rankDate);
        ETTask<bool> DropZoneAsync(int subType, long rankDate);
        ETTask<int> CountZoneAsync(int subType, long rankDate);
        ETTask<int> TruncateZoneAsync(int subType, int capacity, long rankDate);
        ETTask<IDictionary<string, double>> GetRawZoneAsync(int subType, int fromRank, int count, long rankDate);
        /// <summary>
        /// Takes the same string-to-double dictionary that GetRawZoneAsync and GetRawAsync return,
        /// so raw scores read from one board can be written into the zone board; it returns an int.
        /// </summary>
        ETTask<int> InsertRawZoneAsync(int subType, IDictionary<string, double> scores, long rankDate);
        ETTask<IRankEntry> QueryZoneAsync(int subType, string guid, long rankDate, bool withMember);
        ETTask<IRankEntry> QueryZoneAsync(int subType, int rank, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryZoneAsync(int subType, int from, int to, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryZoneByScoreAsync(int subType, long from, long to, long rankDate, bool withMember);
        ETTask<IEnumerable<IRankEntry>> QueryZoneAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember);
        /// <summary>
        /// Differs from the inherited CopyToAsync: it takes a Redis proxy, a sub type and a rank
        /// date, with no target handler or count.
        /// </summary>
        ETTask<int> CopyToAsync(RedisProxyComponent redis, int subType, long rankDate);
        ETTask<int> CopyToZoneAsync(int subType, long rankDate, IRankHandler toHandler, int toSubType, long toRankDate, int count);
        ETTask MergeAsync(CrossServerConfig source);
    }
}
