/*
 * Adapts the zone server's rank store to the IRankApi surface. Every override except the Role
 * insert hands its arguments, unchanged and in the same order, to the ZoneRankComponent singleton
 * and returns that call's task as its own without awaiting it. Results, errors and any handling of
 * rankDate therefore come from ZoneRankComponent and its zone rank handlers. Program adds that
 * component only for the Zone app type, so these members are meant for a zone process.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        /// <summary>
        /// The zone (cross-server) boards, kept by the zone server's ZoneRankComponent. A zone board is filled by
        /// guid: ZoneRankComponentSystem holds no insert that takes a Role, so that form stays unsupported here.
        /// </summary>
        public sealed class ZoneRankApi : IRankApi
        {
            /// <summary>
            /// Always throws NotSupportedException synchronously, before any task exists. A caller
            /// that holds a Role has to use the guid overload instead.
            /// </summary>
            public override ETTask<bool> TryInsertAsync(Role role, int type, int subType, long score, long rankDate = 0, long joinTime = 0)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Single-member insert keyed by guid. The bool result and what rankDate and joinTime
            /// (both 0 by default) mean are decided by ZoneRankComponent, not here.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0) => SingleComponent<ZoneRankComponent>.Instance.TryInsertAsync(type, subType, guid, score, rankDate, joinTime);

            /// <summary>
            /// Batch insert from a string-keyed score map with int scores. The next overload is the
            /// same with long scores, and the compiler picks between them by the dictionary's value
            /// type.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0) => SingleComponent<ZoneRankComponent>.Instance.TryInsertAsync(type, subType, scores, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0) => SingleComponent<ZoneRankComponent>.Instance.TryInsertAsync(type, subType, scores, rankDate, joinTime);

            /// <summary>
            /// Parallel-list batch, with joinTimes null by default. Unlike the other inserts,
            /// rankDate comes after joinTimes here, so positional calls must follow this order.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0) => SingleComponent<ZoneRankComponent>.Instance.TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate);

            /// <summary>
            /// Dist form of the single insert. It yields a plain ETTask, so the caller gets no bool
            /// telling whether the member was placed.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask TryInsertDistAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0) => SingleComponent<ZoneRankComponent>.Instance.TryInsertDistAsync(type, subType, guid, score, rankDate, joinTime);

            /// <summary>
            /// The int-keyed map of string-to-score maps is forwarded whole, in one call.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask TryInsertDistAsync(int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0) => SingleComponent<ZoneRankComponent>.Instance.TryInsertDistAsync(type, subType, datas, rankDate, joinTime);

            /// <summary>
            /// The long it yields is whatever ZoneRankComponent.TryIncrementAsync returns.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0) => SingleComponent<ZoneRankComponent>.Instance.TryIncrementAsync(type, subType, guid, score, rankDate, joinTime);

            /// <summary>
            /// DeleteAsync names one guid on a board, while DropAsync below takes no guid and
            /// addresses the board of that type, subType and rankDate as a whole.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0) => SingleComponent<ZoneRankComponent>.Instance.DeleteAsync(type, subType, guid, rankDate);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<bool> DropAsync(int type, int subType, long rankDate = 0) => SingleComponent<ZoneRankComponent>.Instance.DropAsync(type, subType, rankDate);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> CountAsync(int type, int subType, long rankDate = 0) => SingleComponent<ZoneRankComponent>.Instance.CountAsync(type, subType, rankDate);

            /// <summary>
            /// capacity is passed through unchecked, so the component decides what zero or a
            /// negative value does.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0) => SingleComponent<ZoneRankComponent>.Instance.TruncateAsync(type, subType, capacity, rankDate);

            /// <summary>
            /// The two QueryAsync overloads differ only in their third parameter: a string looks up
            /// by guid and an int by rank, so a numeric literal always selects the rank form.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0, bool withMember = false) => SingleComponent<ZoneRankComponent>.Instance.QueryAsync(type, subType, guid, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0, bool withMember = false) => SingleComponent<ZoneRankComponent>.Instance.QueryAsync(type, subType, rank, rankDate, withMember);

            /// <summary>
            /// from and count are ints here, while QueryByScoreAsync's from and to are long score
            /// bounds. Every query forwards withMember untouched.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0, bool withMember = false) => SingleComponent<ZoneRankComponent>.Instance.QueryRangeAsync(type, subType, from, count, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0, bool withMember = false) => SingleComponent<ZoneRankComponent>.Instance.QueryByScoreAsync(type, subType, from, to, rankDate, withMember);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false) => SingleComponent<ZoneRankComponent>.Instance.QueryAroundAsync(type, subType, guid, above, below, rankDate, withMember);

            /// <summary>
            /// In the settlement calls, the plain and To forms take a time and the Dists/Dist forms
            /// take a bonusTime. The To and Dist forms add a leading distId, and balanceType
            /// defaults to 0 in all four.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0) => SingleComponent<ZoneRankComponent>.Instance.BalanceRankAsync(type, subType, rankDate, time, balanceType);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceRankToAsync(int distId, int type, int subType, long rankDate, long time, int balanceType = 0) => SingleComponent<ZoneRankComponent>.Instance.BalanceRankToAsync(distId, type, subType, rankDate, time, balanceType);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceDistsRankAsync(int type, int subType, long rankDate, long bonusTime, int balanceType = 0) => SingleComponent<ZoneRankComponent>.Instance.BalanceDistsRankAsync(type, subType, rankDate, bonusTime, balanceType);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask BalanceDistRankAsync(int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0) => SingleComponent<ZoneRankComponent>.Instance.BalanceDistRankAsync(distId, type, subType, rankDate, bonusTime, balanceType);

            /// <summary>
            /// Each copy forwards a source board (type, subType, rankDate), a target board and a
            /// count. The int result comes from the component.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TryCopyAsync(int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count) => SingleComponent<ZoneRankComponent>.Instance.TryCopyAsync(fromType, fromSubType, fromRankDate, toType, toSubType, toRankDate, count);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TryCopyDistAsync(int distId, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count) => SingleComponent<ZoneRankComponent>.Instance.TryCopyDistAsync(distId, fromType, fromSubType, fromRankDate, toType, toSubType, toRankDate, count);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override ETTask<int> TryCopyDistsAsync(int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count) => SingleComponent<ZoneRankComponent>.Instance.TryCopyDistsAsync(fromType, fromSubType, fromRankDate, toType, toSubType, toRankDate, count);
        }
    }
}
