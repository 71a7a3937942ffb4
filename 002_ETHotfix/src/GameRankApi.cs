/*
 * A rank API that runs every operation against this server's own RankComponent, reached through
 * SingleComponent<RankComponent>.Instance on each call. Most members forward their arguments
 * unchanged. The dist forms drop their distId, and the balance and copy variants all collapse onto
 * RankComponent's single BalanceRankAsync and TryCopyAsync. The two TryInsertDistAsync forms await
 * the local TryInsertAsync and discard its bool, so callers of the dist forms cannot see whether
 * an insert took place.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        /// <summary>
        /// The game server's own boards, kept by its RankComponent. The dist (cross-server) forms are called by the
        /// zone's plays; on an AllServer, whose zone serves this one dist, they go to this server's own boards.
        /// </summary>
        public sealed class GameRankApi : IRankApi
        {
            /// <summary>
            /// The default values written here apply only to calls made through a GameRankApi-typed
            /// reference. C# binds optional arguments at the call site, so a call through an
            /// IRankApi reference takes the defaults declared on IRankApi.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(Role role, int type, int subType, long score, long rankDate = 0, long joinTime = 0) => SingleComponent<RankComponent>.Instance.TryInsertAsync(role, type, subType, score, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0) => SingleComponent<RankComponent>.Instance.TryInsertAsync(type, subType, guid, score, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0) => SingleComponent<RankComponent>.Instance.TryInsertAsync(type, subType, scores, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0) => SingleComponent<RankComponent>.Instance.TryInsertAsync(type, subType, scores, rankDate, joinTime);

            /// <summary>
            /// This overload's parameter order differs from the others: joinTimes comes before
            /// rankDate, and both are passed on in that order, so a positional caller must match
            /// it.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0) => SingleComponent<RankComponent>.Instance.TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate);

            public override async ETTask TryInsertDistAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
            {
                // The bool from the local insert is awaited and dropped, so this method completes
                // the same way whether the score entered the board or not.
                await this.TryInsertAsync(type, subType, guid, score, rankDate, joinTime);
            }

            public override async ETTask TryInsertDistAsync(int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
            {
                // The outer keys are never read: every inner dictionary goes to the same local
                // (type, subType) board. For example, datas {1: {a: 5}, 2: {b: 7}} makes two
                // TryInsertAsync calls, one with {a: 5} and one with {b: 7}, both into that board.
                // Empty datas makes no call, and null datas throws on .Values.
                foreach (Dictionary<string, int> scores in datas.Values)
                {
                    // Each insert is awaited before the next starts, so inner dictionaries are
                    // applied one at a time in the dictionary's enumeration order, and an
                    // exception skips the ones left.
                    await this.TryInsertAsync(type, subType, scores, rankDate, joinTime);
                }
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0) => SingleComponent<RankComponent>.Instance.TryIncrementAsync(type, subType, guid, score, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0) => SingleComponent<RankComponent>.Instance.DeleteAsync(type, subType, guid, rankDate);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> DropAsync(int type, int subType, long rankDate = 0) => SingleComponent<RankComponent>.Instance.DropAsync(type, subType, rankDate);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> CountAsync(int type, int subType, long rankDate = 0) => SingleComponent<RankComponent>.Instance.CountAsync(type, subType, rankDate);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0) => SingleComponent<RankComponent>.Instance.TruncateAsync(type, subType, capacity, rankDate);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0, bool withMember = false) => SingleComponent<RankComponent>.Instance.QueryAsync(type, subType, guid, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0, bool withMember = false) => SingleComponent<RankComponent>.Instance.QueryAsync(type, subType, rank, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0, bool withMember = false) => SingleComponent<RankComponent>.Instance.QueryRangeAsync(type, subType, from, count, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0, bool withMember = false) => SingleComponent<RankComponent>.Instance.QueryByScoreAsync(type, subType, from, to, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false) => SingleComponent<RankComponent>.Instance.QueryAroundAsync(type, subType, guid, above, below, rankDate, withMember);

            /// <summary>
            /// The plain balance forwards time to RankComponent.BalanceRankAsync in the same
            /// position the three variants below use for their own time or bonusTime.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0) => SingleComponent<RankComponent>.Instance.BalanceRankAsync(type, subType, rankDate, time, balanceType);

            /// <summary>
            /// distId is ignored: this server's own board is balanced whatever dist is named.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceRankToAsync(int distId, int type, int subType, long rankDate, long time, int balanceType = 0) => SingleComponent<RankComponent>.Instance.BalanceRankAsync(type, subType, rankDate, time, balanceType);

            /// <summary>
            /// BalanceDistsRankAsync and BalanceDistRankAsync pass bonusTime into
            /// BalanceRankAsync's time argument. Both therefore reach the same call as
            /// BalanceRankAsync with time equal to bonusTime.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceDistsRankAsync(int type, int subType, long rankDate, long bonusTime, int balanceType = 0) => SingleComponent<RankComponent>.Instance.BalanceRankAsync(type, subType, rankDate, bonusTime, balanceType);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceDistRankAsync(int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0) => SingleComponent<RankComponent>.Instance.BalanceRankAsync(type, subType, rankDate, bonusTime, balanceType);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TryCopyAsync(int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count) => SingleComponent<RankComponent>.Instance.TryCopyAsync(fromType, fromSubType, fromRankDate, toType, toSubType, toRankDate, count);

            /// <summary>
            /// As with the balance variants, distId is not used, and the copy runs on this server's
            /// boards; TryCopyDistsAsync below reaches the same TryCopyAsync with identical
            /// arguments.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TryCopyDistAsync(int distId, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count) => SingleComponent<RankComponent>.Instance.TryCopyAsync(fromType, fromSubType, fromRankDate, toType, toSubType, toRankDate, count);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TryCopyDistsAsync(int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count) => SingleComponent<RankComponent>.Instance.TryCopyAsync(fromType, fromSubType, fromRankDate, toType, toSubType, toRankDate, count);
        }
    }
}
