/*
 * Shared base for rankings held as Redis sorted sets. Subclasses supply the type, refresh period
 * and kind; this code turns them into per-period keys, encodes scores into sort values, and
 * rebuilds ranked entries from what Redis returns. TOPKEY builds keys and BuildSortValue builds
 * the stored values that the InsertAsync and IncrementAsync wrappers write. On reads, the
 * QueryAsync overloads and GetRangeAsync fetch raw values; CreateMembers or CreateRecords then
 * decode each one through ResolveScore, sort with Comparer and assign ranks. BuildSortValue and
 * ResolveScore must stay paired, because unless SupportSameRank is on, the low 30 bits carry a
 * join-time tiebreak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 排行处理接口
	/// </summary>
	public abstract class AIRankHandler {

		/// <summary>
		/// 排行类型
		/// </summary>
		public abstract int Type { get; }

		/// <summary>
		/// 排行刷新周期
		/// </summary>
		protected abstract int Period { get; }

		/// <summary>
		/// 排行分类
		/// </summary>
		protected abstract int RankKind { get; }

		/// <summary>
		/// 排行是否分区
		/// </summary>
		public bool IsDistKind => RankKind == RANK_KIND_DIST;

		/// <summary>
		/// 排行是否区服
		/// </summary>
		public bool IsZoneKind => RankKind == RANK_KIND_ZONE;

		/// <summary>
		/// 排行是否区域
		/// </summary>
		public bool IsAreaKind => RankKind == RANK_KIND_AREA;

		/// <summary>
		/// 排行任务
		/// </summary>
		public abstract RedisProxyComponent Redis { get; }

		/// <summary>
		/// 排行是否支持同名次排行
		/// 对排行程序有影响的需特殊宰割，如数值的编码，读取时的解析等
		/// </summary>
		public virtual bool SupportSameRank => false;

		/// <summary>
		/// RankKind is compared against these values by IsDistKind, IsZoneKind and IsAreaKind.
		/// </summary>
		protected const int RANK_KIND_DIST = 1;
		protected const int RANK_KIND_ZONE = 2;
		protected const int RANK_KIND_AREA = 3;

		/// <summary>
		/// Epoch-seconds reference for the join-time tiebreak. BuildSortValue subtracts it so the
		/// offset is small enough for the low 30 bits.
		/// </summary>
		protected const int BaseJoinTime = 1704038400;              // 2024年1月1日 0时0分0秒
		/// <summary>
		/// This is the largest score that still fits after shifting left by 30. (2^33 − 1) &lt;&lt;
		/// 30 stays below 2^63, so the long remains positive.
		/// </summary>
		protected const long MaxSupportScore = (1L << 33) - 1;		// 支持的最大分数(8,589,934,591)

		/// <summary>
		/// 销毁排行类
		/// </summary>
		public virtual void Dispose() {
		}

		protected static readonly Comparison<IRankEntry> Comparer = Compare;
		/// <summary>
		/// Orders entries by SortValue, highest first. Ties fall back to an ordinal Guid
		/// comparison, with the larger Guid first.
		/// </summary>
		protected static int Compare(IRankEntry lhs, IRankEntry rhs) {
			var dist = lhs.SortValue - rhs.SortValue;
			if (dist != 0) {
				return dist > 0 ? -1 : 1;
			}
			dist = String.CompareOrdinal(lhs.Guid, rhs.Guid);
			return dist > 0 ? -1 : 1;
		}

		public static readonly Func<RankMember, string> Selector = member => member.Guid;

		/// <summary>
		/// 构建Key
		/// </summary>
		/// <param name="subType">子类</param>
		/// <param name="rankDate">排行日期</param>
		/// <returns></returns>
		protected String TOPKEY(int subType, long rankDate) {
			// Permanent rankings have one key per subType with no date suffix. For example, Type 7
			// with subType 0 gives rank_7_0.
			if (this.Period == TimePeriod.Forever) {
				return $"rank_{this.Type}_{subType}";
			}
			return BuildTopKey(subType, rankDate);
		}

		/// <summary>
		/// 构建Key
		/// </summary>
		/// <param name="subType">子类</param>
		/// <param name="rankDate">排行日期</param>
		/// <returns></returns>
		protected string BuildTopKey(int subType, long rankDate) {
			// The date is first normalized to the start of its period, so every time inside one
			// period yields the same key. That start date, formatted as yyyyMMdd, becomes the key
			// suffix.
			rankDate = GetRankDate(subType, rankDate);
			return $"rank_{this.Type}_{subType}_{BuildRankDateKey(rankDate)}";
		}

		/// <summary>
		/// 取得排行日期，用于序列化排行榜，输入任何一个在构建日期的时间都会得到排行日期
		/// </summary>
		/// <param name="subType">子类型</param>
		/// <param name="rankDate"></param>
		/// <returns></returns>
		protected long GetRankDate(int subType, long rankDate) {
			// A zero or negative date falls back to GetDefaultRankDate. That gives the current
			// game time, or 0 for Limited rankings, which then depend on the subclass's
			// GetLimitedStartTime.
			if (rankDate <= 0) {
				rankDate = GetDefaultRankDate();
			}
			// Forever has no case here, so its date passes through unchanged.
			switch (this.Period) {
				case TimePeriod.Daily:
					rankDate = DateMgr.Game.GetDayStartTime(rankDate);
					break;
				case TimePeriod.Weekly:
					rankDate = DateMgr.Game.GetWeekStartTime(rankDate);
					break;
				case TimePeriod.Monthly:
					rankDate = DateMgr.Game.GetMonthStartTime(rankDate);
					break;
				case TimePeriod.Yearly:
					rankDate = DateMgr.Game.GetYearStartTime(rankDate);
					break;
				case TimePeriod.Limited: {
					rankDate = GetLimitedStartTime(subType, rankDate);
					break;
				}
			}
			return rankDate;
		}

		/// <summary>
		/// 取得排行档期Key
		/// </summary>
		/// <param name="rankDate">排行日期</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected static string BuildRankDateKey(long rankDate) {
			return DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMdd");
		}

		/// <summary>
		/// 取得排行生命周期
		/// 子类根据显示时间如果要按照有效日期显示需要重写这个函数返回排行有效日期
		/// </summary>
		/// <param name="subType"></param>
		/// <param name="time"></param>
		/// <returns></returns>
		protected virtual long GetLimitedStartTime(int subType, long time) {
			// Any Limited ranking that does not override this makes GetRankDate throw.
			throw new NotImplementedException($"{GetType().Name}排行时效类型为Limited，" +
				 $"必须实现排行有效起始时间。");
		}
		protected virtual long GetDefaultRankDate() {
			return this.Period == TimePeriod.Limited ? 0 : DateMgr.Game.Now;
		}

		/// <summary>
		/// Packs the score into the high bits and a join-time term into the low 30 bits, so equal
		/// scores sort by join time with the earlier one first. Example: score 100, joined 10
		/// seconds after BaseJoinTime, gives (100 &lt;&lt; 30) + (1073741823 − 10) = 107374182400 +
		/// 1073741813 = 108447924213. With SupportSameRank the raw score is returned, so tied
		/// scores stay exactly equal.
		/// </summary>
		protected virtual long BuildSortValue(int subType, long score, long joinTime) {
			if (SupportSameRank) {
				return score;
			}
			// A missing join time counts as now. That entry then ranks after anyone with the same
			// score who joined earlier.
			if (joinTime <= 0) {
				joinTime = DateMgr.Game.Now;
			}
			// Oversize scores are clamped to MaxSupportScore and an error is logged.
			if (score > MaxSupportScore) {
				score = MaxSupportScore;
				Log.Error($"{GetType().Name}排行积分{score}超过最大值{MaxSupportScore}");
			}
			score <<= 30;
			//加入时间的秒数编码进score影响排序
			//加入时间用距离2024年1月1日0时0分0秒的秒数作为分量以尽可能缩小结果精度
			score += 1073741823 - (joinTime - BaseJoinTime);
			return score;
		}

		/// <summary>
		/// Inverse of BuildSortValue. Shifting right by 30 discards the join-time term, e.g.
		/// 108447924213 &gt;&gt; 30 = 100. Any override must match the subclass's BuildSortValue.
		/// </summary>
		protected virtual void ResolveScore(IRankEntry entry, int subType, double sortValue) {
			if (SupportSameRank) {
				entry.Score = (long)sortValue;
				return;
			}
			entry.Score = (long)sortValue >> 30;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected RankMember CreateMember(int subType, string guid, double sortValue) {
			// SortValue keeps the full encoded value while Score gets the decoded part, so
			// re-sorting still honours the tiebreak.
			RankMember member = new RankMember { Guid = guid, SortValue = (long)sortValue };
			ResolveScore(member, subType, sortValue);
			return member;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected RankRecord CreateRecord(int subType, string guid, double sortValue) {
			RankRecord member = new RankRecord { Guid = guid, SortValue = (long)sortValue };
			ResolveScore(member, subType, sortValue);
			return member;
		}

		/// <summary>
		/// Decodes a Redis value map into RankMember entries and sorts them with Comparer. When
		/// rank is 0 or more, it numbers them starting after rank. Without SupportSameRank the
		/// ranks are sequential: rank 0 gives 1, 2, 3. With it, equal scores share the first
		/// position of their group, e.g. scores 50, 50, 40 from rank 0 get 1, 1, 3.
		/// </summary>
		protected IEnumerable<IRankEntry> CreateMembers(int subType, IDictionary<string, double> sources, int rank = -1) {
			int n = 0;
			var array = new RankMember[sources.Count];
			foreach (var kv in sources) {
				array[n++] = CreateMember(subType, kv.Key, kv.Value);
			}
			SortHelper.SortQ<IRankEntry>(array, Comparer, true);
			if (rank >= 0) {
				if (SupportSameRank) {
					long lastScore = -1;
					var currRank = rank;
					foreach (var member in array) {
						// currRank counts every position, but the assigned rank only moves when
						// the score changes.
						currRank++;
						if (member.Score != lastScore) {
							//更新rank并记录下一次的lastScore
							rank = currRank;
							lastScore = member.Score;
						}
						member.Rank = rank;
					}
				} else {
					foreach (var member in array) {
						member.Rank = ++rank;
					}
				}
			}
			return array;
		}

		/// <summary>
		/// Ranks the same way as CreateMembers but builds RankRecord entries. The guid query casts
		/// this result back to RankRecord[].
		/// </summary>
		protected IEnumerable<IRankEntry> CreateRecords(int subType, IDictionary<string, double> sources, int rank = -1) {
			int n = 0;
			var array = new RankRecord[sources.Count];
			foreach (var kv in sources) {
				array[n++] = CreateRecord(subType, kv.Key, kv.Value);
			}
			SortHelper.SortQ<IRankEntry>(array, Comparer, true);
			if (rank >= 0) {
				if (SupportSameRank) {
					long lastScore = -1;
					var currRank = rank;
					foreach (var record in array) {
						currRank++;
						if (record.Score != lastScore) {
							//更新rank并记录下一次的lastScore
							rank = currRank;
							lastScore = record.Score;
						}
						record.Rank = rank;
					}
				} else {
					foreach (var record in array) {
						record.Rank = ++rank;
					}
				}
			}
			return array;
		}

		#region Redis排行操作

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<bool> InsertAsync(String key, String guid, long sortValue) {
			// The value is written to Redis as given, so it must already be encoded by
			// BuildSortValue for ResolveScore to decode it.
			return Redis.SafeAddItemToSortedSetAsync(key, guid, sortValue);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<long> InsertAsync(String key, IDictionary<String, long> scores) {
			return Redis.SafeAddRangeToSortedSetAsync(key, scores);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<long> InsertAsync(String key, IDictionary<String, double> scores) {
			return Redis.SafeAddRangeToSortedSetAsync(key, scores);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<long> IncrementAsync(String key, String guid, long incrementValue) {
			// The increment is applied to the stored, encoded value, and ResolveScore decodes the
			// resulting sum.
			return Redis.SafeIncrementItemInSortedSetAsync(key, guid, incrementValue);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<bool> DeleteAsync(String key, String guid) {
			return Redis.RemoveItemFromSortedSetAsync(key, guid);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<bool> DropAsync(String key) {
			return Redis.RemoveKeyAsync(key);
		}

		/// <summary>
		/// 按照Guid查询
		/// </summary>
		/// <param name="key">查询key</param>
		/// <param name="subType">子排行类型</param>
		/// <param name="guid">唯一Id</param>
		/// <returns></returns>
		protected async ETTask<IRankEntry> QueryAsync(String key, int subType, String guid, bool withMember = false) {
			// The descending index is zero-based. A negative index means the guid is absent, and
			// the query returns null.
			long index = await Redis.GetItemIndexInSortedSetDescAsync(key, guid);
			if (index < 0) {
				return null;
			}
			var rank = (Int32)index + 1;
			var score = await Redis.GetItemScoreInSortedSetAsync(key, guid);
			//这里可以正常还原sortValue
			IRankEntry entry = withMember ? CreateMember(subType, guid, score) : CreateRecord(subType, guid, score);
			// With tied scores the Redis index alone decides the position, so the rank is moved to
			// the first place of the tie group. The code fetches every member holding exactly this
			// score, sorts them with Comparer and subtracts the number sorted ahead of guid.
			// Example: index 4 gives rank 5, and with two tied members ahead it becomes 3.
			// Math.Max keeps the rank at least 1.
			if (SupportSameRank) {
				var members = await Redis.GetRangeWithScoresFromSortedSetByHighestScoreAsync(key, score, score);
				if (members != null && members.Count > 1) {
					int offset = 0;
					var array = (CreateRecords(subType, members) as RankRecord[]);
					foreach (var member in array) {
						if (member.Guid == guid) {
							break;
						}
						offset++;
					}
					// offset reaches the array length only when guid is not among the fetched
					// members; in that case the rank is left unchanged.
					if (offset < array.Length) {
						rank = rank - offset;
						rank = Math.Max(1, rank);
					}
				}
			}
			entry.Rank = rank;
			return entry;
		}

		/// <summary>
		/// 查询指定名次
		/// </summary>
		/// <param name="key">查询key</param>
		/// <param name="subType">子排行类型</param>
		/// <param name="rank">名次</param>
		/// <param name="withMember">是否记录member</param>
		/// <returns></returns>
		protected async ETTask<IRankEntry> QueryAsync(String key, int subType, int rank, bool withMember = false) {
			// Rank is one-based, so the Redis range rank−1..rank−1 yields at most one entry.
			var members = await Redis.GetRangeWithScoresFromSortedSetDescAsync(key, rank - 1, rank - 1);
			if (members != null && members.Count > 0) {
				foreach (var kv in members) {
					var entry = withMember ? CreateMember(subType, kv.Key, kv.Value) : CreateRecord(subType, kv.Key, kv.Value) as IRankEntry;
					entry.Rank = rank;
					return entry; // only one item here
				}
			}
			return null;
		}

		/// <summary>
		/// 查询指定名次范围
		/// </summary>
		/// <param name="key">查询key</param>
		/// <param name="subType">子排行类型</param>
		/// <param name="from">开始名次</param>
		/// <param name="to">结束名次</param>
		/// <param name="withMember">是否记录member</param>
		/// <returns></returns>
		protected async ETTask<IEnumerable<IRankEntry>> QueryAsync(String key, int subType, int from, int to, bool withMember = false) {
			// from and to are zero-based Redis indices. Passing from as the starting rank numbers
			// the first entry from + 1. An empty result gives null, not an empty list.
			var members = await Redis.GetRangeWithScoresFromSortedSetDescAsync(key, from, to);
			if (members == null || members.Count == 0) {
				return null;
			}
			return withMember ? CreateMembers(subType, members, from) : CreateRecords(subType, members, from);
		}

		/// <summary>
		/// 查询指定按积分排名的范围
		/// </summary>
		/// <param name="key">查询key</param>
		/// <param name="subType">子排行类型</param>
		/// <param name="from">开始名次</param>
		/// <param name="to">结束名次</param>
		/// <returns></returns>
		protected async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(String key, int subType, double from, double to, bool withMember = false) {
			// The range is matched against stored values, so from and to must be sort values in
			// the stored encoding.
			var members = await Redis.GetRangeWithScoresFromSortedSetByHighestScoreAsync(key, from, to);
			if (members == null || members.Count == 0) {
				return null;
			}
			var list = withMember ? CreateMembers(subType, members, -1) : CreateRecords(subType, members, -1);
			// to resolve player rank, we assume all members with same score
			var lastIndex = await Redis.GetItemIndexInSortedSetDescAsync(key, list.First().Guid);
			// Numbering starts at the Redis index of the first sorted entry plus one and runs
			// sequentially from there.
			var rank = (int)lastIndex;
			foreach (var member in list) {
				member.Rank = ++rank;
			}
			return list;
		}

		/// <summary>
		/// 取得排行数量
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected async ETTask<int> CountAsync(String key) {
			var count = await Redis.GetSortedSetCountAsync(key);
			return (Int32)count;
		}

		/// <summary>
		/// Keep size for rank list
		/// </summary>
		/// <param name="key"></param>
		/// <param name="capacity"></param>
		/// <returns></returns>
		protected async ETTask<int> TruncateAsync(String key, int capacity) {
			// Removes ascending positions 0 through count − capacity − 1 so that capacity entries
			// remain. Example: 105 entries with capacity 100 removes positions 0 to 4. The method
			// returns the count Redis reports as removed.
			var count = (Int32)await Redis.GetSortedSetCountAsync(key);
			if (count <= capacity) {
				return 0;
			}
			var removed = await Redis.RemoveRangeFromSortedSetAsync(key, 0, count - capacity - 1);
			return (Int32)removed;
		}

		/// <summary>
		/// 从某个起始名次读取指定数量
		/// </summary>
		/// <param name="key"></param>
		/// <param name="fromRank">起始名次（包含）</param>
		/// <param name="count">读取数量</param>
		/// <returns></returns>
		protected async ETTask<IDictionary<string, double>> GetRangeAsync(String key, int fromRank, int count) {
			// Converts a one-based start rank and a count into an inclusive zero-based range. For
			// example, fromRank 1 with count 10 reads indices 0 to 9.
			var from = fromRank - 1;
			var to = from + count - 1;
			var members = await Redis.GetRangeWithScoresFromSortedSetDescAsync(key, from, to);
			if (members == null || members.Count == 0) {
				return null;
			}
			return members;
		}

		/// <summary>
		/// 加载所有数据
		/// </summary>
		/// <param name="key">原始key</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected ETTask<IDictionary<string, double>> GetAllAsync(String key) {
			return Redis.GetAllWithScoresFromSortedSetAsync(key);
		}

		protected async ETTask<int> CopyAsync(String fromKey, String toKey) {
			// The destination key is passed first and the source key second.
			var count = await Redis.CopySortedSetAsync(toKey, fromKey);
			return (Int32)count;
		}

		protected async ETTask<int> CopyFromAsync(RedisProxyComponent redis, String key) {
			// Reads the whole set from the given proxy and adds it under the same key on this
			// handler's Redis. Returns 0 when the source is empty or missing.
			var items = await redis.GetAllWithScoresFromSortedSetAsync(key);
			if (items != null && items.Count > 0) {
				var count = await Redis.SafeAddRangeToSortedSetAsync(key, items);
				return (Int32)count;
			}
			return 0;
		}

		protected async ETTask<int> CopyToAsync(RedisProxyComponent redis, String key) {
			// Reverse direction: copies this handler's set into the given proxy under the same
			// key.
			var items = await Redis.GetAllWithScoresFromSortedSetAsync(key);
			if (items != null && items.Count > 0) {
				var count = await redis.SafeAddRangeToSortedSetAsync(key, items);
				return (Int32)count;
			}
			return 0;
		}
		#endregion

		protected virtual void Resolve(RankMember member, DData figure) {
			// Fills display fields from short figure keys, using null or 0 when a key is absent.
			// The overrides shown here call this first and then add their own payload.
			member.Name = figure.QueryString("n", null);
			member.Icon = figure.QueryInt("ic", 0);
			member.Frame = figure.QueryLong("hf", 0);
			member.Title = figure.QueryLong("tl", 0);
			member.Power = figure.QueryLong("mpw", 0);
		}
	}
}
