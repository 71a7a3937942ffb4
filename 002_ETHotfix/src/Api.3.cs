/*
 * An abstract contract for ranking boards. It covers inserting, incrementing and deleting entries,
 * dropping, counting and truncating boards, lookups by guid, rank, rank range, score range or
 * neighbours, settlement, and copying between boards. Every abstract operation names a board by
 * type, subType and rankDate. The concrete overloads hold no state: each one either fixes subType
 * to 0 and forwards to the abstract form, or starts that form with Coroutine without waiting for
 * it. The record and member queries choose withMember false or true and cast the returned sequence
 * to an array, so every real behaviour lives in a subclass.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	public partial class Api
	{
		#region 角色
		public abstract partial class IRankApi
		{
			#region 插入
			/// <summary>
			/// Inserts one entry by guid. The score is a long, and rankDate and joinTime both
			/// default to 0. The bool result comes from the implementation.
			/// </summary>
			public abstract ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);
			/// <summary>
			/// Batch insert from a guid-to-score map. Every entry in the map shares the same
			/// rankDate and joinTime.
			/// </summary>
			public abstract ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0);
			/// <summary>
			/// The same as the int map overload, but with long scores. An int-valued Dictionary
			/// binds to the other overload, because Dictionary&lt;string,int&gt; does not convert
			/// to Dictionary&lt;string,long&gt;.
			/// </summary>
			public abstract ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0);
			/// <summary>
			/// List-based batch insert. Its parameter order differs from the other overloads:
			/// joinTimes is an optional list, and rankDate comes after it, with no single joinTime.
			/// </summary>
			public abstract ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0);
			
			#region 简化方法
			/// <summary>
			/// From here on, the shortcuts pass 0 as subType and forward everything else unchanged.
			/// For example, TryInsertAsync(5, g, 100) becomes TryInsertAsync(5, 0, g, 100, 0, 0).
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<bool> TryInsertAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, 0, guid, score, rankDate, joinTime);
			
			/// <summary>
			/// The void form calls Coroutine on the task instead of awaiting it. The caller does
			/// not wait for the insert and never sees its bool result.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
			/// <summary>
			/// The same fire-and-forget pattern, with the subType supplied by the caller.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
			
			/// <summary>
			/// Map shortcut with subType 0 for int scores.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<bool> TryInsertAsync(int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, 0, scores, rankDate, joinTime);
			
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
			
			/// <summary>
			/// Map shortcut with subType 0 for long scores.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<bool> TryInsertAsync(int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, 0, scores, rankDate, joinTime);
			
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
				=> TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
			
			/// <summary>
			/// rankDate still follows joinTimes here. To pass rankDate positionally, a joinTimes
			/// argument (null is allowed) must come first.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<bool> TryInsertAsync(int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
				=> TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate);
			
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
				=> TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate).Coroutine();
			/// <summary>
			/// Fire-and-forget list insert with subType 0.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryInsert(int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
				=> TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate).Coroutine();
			#endregion
			#endregion

			#region 更新
			/// <summary>
			/// The only increment entry point. It yields a long instead of a bool, and its
			/// shortcuts follow the same subType-0 and Coroutine patterns as the inserts.
			/// </summary>
			public abstract ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);

			#region 简化方法
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<long> TryIncrementAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
				=> TryIncrementAsync(type, 0, guid, score, rankDate, joinTime);
			
			/// <summary>
			/// Started with Coroutine, so the long result is discarded.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryIncrement(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
				=> TryIncrementAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void TryIncrement(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
				=> TryIncrementAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
			#endregion
			#endregion
			
			#region 删除
			/// <summary>
			/// 删除
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="guid">玩家角色ID</param>
			/// <param name="rankDate">榜单时间</param>
			/// <returns></returns>
			public abstract ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0);
			
			#region 简化方法
			/// <summary>
			/// Delete shortcut with subType 0. The guid is a string, so it cannot be confused with
			/// the subType overload.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<bool> DeleteAsync(int type, string guid, long rankDate = 0) => 
				DeleteAsync(type, 0, guid, rankDate);
			
			/// <summary>
			/// Fire-and-forget delete. No success flag reaches the caller.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Delete(int type, string guid, long rankDate = 0) =>
				DeleteAsync(type, 0, guid, rankDate).Coroutine();
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Delete(int type, int subType, string guid, long rankDate = 0) =>
				DeleteAsync(type, subType, guid, rankDate).Coroutine();
			#endregion
			#endregion

			#region 获取数量
			/// <summary>
			/// 丢弃
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="rankDate">榜单时间</param>
			/// <returns></returns>
			public abstract ETTask<bool> DropAsync(int type, int subType, long rankDate = 0);
			/// <summary>
			/// 统计数量
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="rankDate">榜单时间</param>
			/// <returns></returns>
			public abstract ETTask<int> CountAsync(int type, int subType, long rankDate = 0);
			/// <summary>
			/// 清除
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="capacity">榜单容量</param>
			/// <param name="rankDate">榜单时间</param>
			/// <returns></returns>
			public abstract ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0);

			#region 简化方法
			/// <summary>
			/// Overload rule: DropAsync(1, 2) with an int second argument binds to the (type,
			/// subType) overload, because int to int beats int to long. Only a long second argument
			/// reaches this rankDate shortcut.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<bool> DropAsync(int type, long rankDate = 0) => DropAsync(type, 0, rankDate);
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Drop(int type, long rankDate = 0) => DropAsync(type, 0, rankDate).Coroutine();
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Drop(int type, int subType, long rankDate = 0) => DropAsync(type, subType, rankDate).Coroutine();
			
			/// <summary>
			/// The same overload rule applies: CountAsync(1, 2) reads 2 as subType. Count has only
			/// this awaitable shortcut and no void form.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<int> CountAsync(int type, long rankDate = 0) => CountAsync(type, 0, rankDate);
			
			/// <summary>
			/// With three int arguments, TruncateAsync(1, 2, 3) binds to the abstract form as
			/// subType 2 and capacity 3. It does not reach this overload as capacity 2 and rankDate
			/// 3.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<int> TruncateAsync(int type, int capacity, long rankDate = 0) =>
				TruncateAsync(type, 0, capacity, rankDate);
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Truncate(int type, int subType, int capacity, long rankDate = 0) =>
				TruncateAsync(type, subType, capacity, rankDate).Coroutine();
			/// <summary>
			/// Fire-and-forget truncate with subType 0.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Truncate(int type, int capacity, long rankDate = 0) =>
				TruncateAsync(type, 0, capacity, rankDate).Coroutine();
			#endregion
			#endregion

			#region 查询
			#region 查询单个
			/// <summary>
			/// 异步查询
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="guid">玩家角色ID</param>
			/// <param name="rankDate">榜单时间</param>
			/// <param name="withMember">是否包含角色数据</param>
			/// <returns></returns>
			public abstract ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0, bool withMember = false);

			#region 简化方法
			/// <summary>
			/// Guid lookup shortcut with subType 0. The string guid keeps it apart from the
			/// rank-based overloads.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IRankEntry> QueryAsync(int type, string guid, long rankDate = 0, bool withMember = false) =>
				QueryAsync(type, 0, guid, rankDate, withMember);
			
			/// <summary>
			/// Forwards to the concrete QueryIndexAsync below, not to an abstract method.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<int> QueryIndexAsync(int type, string guid, long rankDate = 0) => QueryIndexAsync(type, 0, guid, rankDate);
			
			/// <summary>
			/// Derives a rank from the guid lookup. withMember is left false, since only Rank is
			/// read.
			/// </summary>
			public async ETTask<int> QueryIndexAsync(int type, int subType, string guid, long rankDate = 0)
			{
				var entry = await QueryAsync(type, subType, guid, rankDate);
				// A missing entry yields 0. The top-N helpers below start at rank 1, so 0 stands
				// apart from any rank they request.
				return entry == null ? 0 : entry.Rank;
			}
			#endregion
			#endregion

			#region 查询单个
			/// <summary>
			/// 指定名次的数据
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="rank">名次</param>
			/// <param name="rankDate">榜单时间</param>
			/// <param name="withMember">是否包含角色信息</param>
			/// <returns></returns>
			public abstract ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0, bool withMember = false);

			#region 简化方法
			/// <summary>
			/// QueryAsync(1, 2, 3) with three ints binds to the abstract rank overload as subType 2
			/// and rank 3, not to this shortcut as rank 2 and rankDate 3.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IRankEntry> QueryAsync(int type, int rank, long rankDate = 0, bool withMember = false)
				=> QueryAsync(type, 0, rank, rankDate, withMember);
			#endregion
			#endregion

			#region 查询范围
			/// <summary>
			/// 查询排行榜
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="from">起始名次</param>
			/// <param name="count">数量</param>
			/// <param name="rankDate">排行日期</param>
			/// <param name="withMember">是否包含角色信息</param>
			/// <returns></returns>
			public abstract ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0, bool withMember = false);
			
			#region 简化方法
			/// <summary>
			/// Rank-range shortcut with subType 0. from is a starting rank and count is a number of
			/// entries.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int from, int count, long rankDate = 0, bool withMember = false)
				=> QueryRangeAsync(type, 0, from, count, rankDate, withMember);
			
			/// <summary>
			/// Asks without member data and converts the result with 'as'. The result is null
			/// unless the implementation's sequence is actually a RankRecord[]; a list or other
			/// enumerable gives null, not a copy.
			/// </summary>
			public async ETTask<RankRecord[]> QueryRecordsAsync(int type, int from, int count, long rankDate = 0)
				=> await QueryRangeAsync(type, 0, from, count, rankDate, false) as RankRecord[];
			
			/// <summary>
			/// QueryRecordsAsync(1, 2, 3, 4) with four ints binds here as subType 2, from 3, count
			/// 4. It does not bind to the previous overload with rankDate 4.
			/// </summary>
			public async ETTask<RankRecord[]> QueryRecordsAsync(int type, int subType, int from, int count, long rankDate = 0)
				=> await QueryRangeAsync(type, subType, from, count, rankDate, false) as RankRecord[];
			
			/// <summary>
			/// Top-N records: from is fixed at 1. For example, QueryTopRecordsAsync(3, 10) asks
			/// type 3, subType 0 for 10 entries starting at rank 1.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<RankRecord[]> QueryTopRecordsAsync(int type, int count, long rankDate = 0) =>
				QueryRecordsAsync(type, 0, 1, count, rankDate);
			
			/// <summary>
			/// Three int arguments bind here, so QueryTopRecordsAsync(3, 2, 10) means subType 2 and
			/// count 10, not count 2 with rankDate 10.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<RankRecord[]> QueryTopRecordsAsync(int type, int subType, int count, long rankDate = 0) =>
				QueryRecordsAsync(type, subType, 1, count, rankDate);
			
			/// <summary>
			/// Member variant: withMember is true, and the cast to RankMember[] follows the same
			/// null-on-mismatch rule as the records query.
			/// </summary>
			public async ETTask<RankMember[]> QueryMembersAsync(int type, int from, int count, long rankDate = 0)
				=> await QueryRangeAsync(type, 0, from, count, rankDate, true) as RankMember[];
			
			public async ETTask<RankMember[]> QueryMembersAsync(int type, int subType, int from, int count,
				long rankDate = 0)
				=> await QueryRangeAsync(type, subType, from, count, rankDate, true) as RankMember[];
			
			/// <summary>
			/// Top-N members, starting at rank 1 with subType 0.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<RankMember[]> QueryTopMembersAsync(int type, int count, long rankDate = 0) =>
				QueryMembersAsync(type, 0, 1, count, rankDate);

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<RankMember[]> QueryTopMembersAsync(int type, int subType, int count, long rankDate = 0) =>
				QueryMembersAsync(type, subType, 1, count, rankDate);
			#endregion
			#endregion

			#region 查询范围
			/// <summary>
			/// 分数范围内的名次和榜单数据
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="from">分数起始值</param>
			/// <param name="to">分数结束值</param>
			/// <param name="rankDate">榜单时间</param>
			/// <param name="withMember">是否包含角色信息</param>
			/// <returns></returns>
			public abstract ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0, bool withMember = false);
			

			#region 简化方法
			/// <summary>
			/// Score-range shortcut. from and to are long scores, not ranks. With three arguments
			/// only this overload applies, because the abstract form requires both from and to
			/// after subType.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, long from, long to, long rankDate = 0, bool withMember = false)
				=> QueryByScoreAsync(type, 0, from, to, rankDate, withMember);
			#endregion
			#endregion

			#region 查询上下影
			/// <summary>
			/// 查询指定玩家的上下影
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="guid">玩家角色ID</param>
			/// <param name="above">上影数量</param>
			/// <param name="below">下影数量</param>
			/// <param name="rankDate">排行日期</param>
			/// <param name="withMember">是否包含角色信息</param>
			/// <returns></returns>
			public abstract ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false);

			#region 简化方法
			/// <summary>
			/// Neighbour query shortcut. above and below are entry counts around the guid's
			/// position.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, string guid, int above, int below, long rankDate = 0, bool withMember = false)
				=> QueryAroundAsync(type, 0, guid, above, below, rankDate, withMember);
			
			/// <summary>
			/// Unlike QueryRecordsAsync, this keeps the IEnumerable&lt;IRankEntry&gt; result and
			/// applies no array cast.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
				=> QueryAroundAsync(type, subType, guid, above, below, rankDate, false);
			
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(int type, string guid, int above, int below, long rankDate = 0)
				=> QueryAroundAsync(type, 0, guid, above, below, rankDate, false);
			
			/// <summary>
			/// The same neighbour query with withMember true.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
				=> QueryAroundAsync(type, subType, guid, above, below, rankDate, true);
			
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(int type, string guid, int above, int below, long rankDate = 0)
				=> QueryAroundAsync(type, 0, guid, above, below, rankDate, true);
			#endregion
			#endregion
			#endregion

			#region 结算
			/// <summary>
			/// 结算并推送邮件
			/// </summary>
			/// <param name="type">榜单类型</param>
			/// <param name="subType">子项类型</param>
			/// <param name="rankDate">榜单时间</param>
			/// <param name="time">发放时间</param>
			/// <param name="balanceType">结算方式</param>
			/// <returns></returns>
			public abstract ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0);
			/// <summary>
			/// Settlement aimed at one distId. Only BalanceRankAsync has a subType-0 shortcut;
			/// these variants take every argument explicitly.
			/// </summary>
			public abstract ETTask BalanceRankToAsync(int distId, int type, int subType, long rankDate, long time, int balanceType = 0);
			/// <summary>
			/// The Dist settlement forms call their time argument bonusTime rather than time.
			/// </summary>
			public abstract ETTask BalanceDistsRankAsync(int type, int subType, long rankDate, long bonusTime, int balanceType = 0);
			public abstract ETTask BalanceDistRankAsync(int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0);

			#region 简化方法
			/// <summary>
			/// Shortcut that passes subType 0 and forwards balanceType unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public ETTask BalanceRankAsync(int type, long rankDate, long time, int balanceType = 0) => BalanceRankAsync(type, 0, rankDate, time, balanceType);
			#endregion
			#endregion
		
			#region 空服榜单
			/// <summary>
			/// Returns a plain ETTask, so callers get no success flag from these inserts.
			/// </summary>
			public abstract ETTask TryInsertDistAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);
			/// <summary>
			/// Batch form keyed by an int outer key, then guid to int score.
			/// </summary>
			public abstract ETTask TryInsertDistAsync(int type, int subType, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0);
			#endregion
			#region 角色加入
			/// <summary>
			/// Insert overload that takes a Role object in place of a guid string.
			/// </summary>
			public abstract ETTask<bool> TryInsertAsync(Role role, int type, int subType, long score, long rankDate = 0, long joinTime = 0);
			#endregion

			#region 榜单复制
			/// <summary>
			/// Copies up to count entries from one (type, subType, rankDate) board to another and
			/// returns an int.
			/// </summary>
			public abstract ETTask<int> TryCopyAsync(int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count);
			/// <summary>
			/// The same copy, with a leading distId.
			/// </summary>
			public abstract ETTask<int> TryCopyDistAsync(int distId, int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count);
			public abstract ETTask<int> TryCopyDistsAsync(int fromType, int fromSubType, long fromRankDate, int toType, int toSubType, long toRankDate, int count);
			#endregion
		}
		#endregion
	}
}
