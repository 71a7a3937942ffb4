/*
 * Maps each ranking, named by a subType and a rankDate, to a key through TOPKEY on the "Common"
 * Redis connection, and forwards storage, counting, truncation and queries to the key-based
 * operations inherited from AIRankHandler. Scores are stored after BuildSortValue combines them
 * with a join time, while increments and raw copies pass values through unchanged. On top of this
 * it adds rule-gated insertion, filling members' display data from figures, mailing rewards at
 * balance time, leaderboard pages that also locate one player, and copying a ranking into another
 * handler. Subclasses change behaviour through CheckRule, GetUnlockScore, Resolve and the mail
 * text hooks.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 排行榜处理器
    /// </summary>
    public abstract class ARankHandler : AIRankHandler, IRankHandler
    {
        /// <summary>
        /// CopyToAsync compares this connection with the target handler's to decide whether a
        /// direct key copy can be used.
        /// </summary>
        public override RedisProxyComponent Redis => ETModel.Redis.GetConnection("Common");
        /// <summary>
        /// CopyToAsync refuses to copy into a handler whose RankKind is lower than this one.
        /// </summary>
        protected override int RankKind => 1;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<bool> TryInsertAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            // The stored value is BuildSortValue's encoding of score and joinTime, not the raw
            // score.
            return InsertAsync(TOPKEY(subType, rankDate), guid, BuildSortValue(subType, score, joinTime));
        }

        public virtual async ETTask<bool> TryInsertAsync(int subType, Dictionary<string, int> scores, long rankDate, long joinTime)
        {
            // Every entry in the batch is encoded with the same joinTime; InsertAsync's result is
            // not checked, so the method returns true.
            var _scores = new Dictionary<string, long>(scores.Count);
            foreach (var e in scores)
            {
                _scores.Add(e.Key, BuildSortValue(subType, e.Value, joinTime));
            }
            await InsertAsync(TOPKEY(subType, rankDate), _scores);
            return true;
        }

        public virtual async ETTask<bool> TryInsertAsync(int subType, Dictionary<string, long> scores, long rankDate, long joinTime)
        {
            var _scores = new Dictionary<string, long>(scores.Count);
            foreach (var e in scores)
            {
                _scores.Add(e.Key, BuildSortValue(subType, e.Value, joinTime));
            }
            await InsertAsync(TOPKEY(subType, rankDate), _scores);
            return true;
        }

        public virtual async ETTask<bool> TryInsertAsync(int subType, long rankDate, IList<string> guids, IList<int> scores, IList<int> joinTimes)
        {
            var _scores = new Dictionary<string, long>(guids.Count);
            // guids, scores and joinTimes are read in parallel by index, so scores and joinTimes
            // need at least guids.Count items. When joinTimes is null, every entry gets the
            // current game time as its join time. A repeated guid makes Dictionary.Add throw.
            if (joinTimes == null)
            {
                long now = DateMgr.Game.Now;
                for (int i = 0, cnt = guids.Count; i < cnt; i++)
                {
                    _scores.Add(guids[i], BuildSortValue(subType, scores[i], now));
                }
            }
            else
            {
                for (int i = 0, cnt = guids.Count; i < cnt; i++)
                {
                    _scores.Add(guids[i], BuildSortValue(subType, scores[i], joinTimes[i]));
                }
            }
            await InsertAsync(TOPKEY(subType, rankDate), _scores);
            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<long> TryIncrementAsync(int subType, string guid, long score, long rankDate, long joinTime)
        {
            // Unlike the insert overloads, the raw score is added to the stored value without
            // BuildSortValue, and joinTime is not used.
            return IncrementAsync(TOPKEY(subType, rankDate), guid, score);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<bool> DeleteAsync(int subType, string guid, long rankDate)
        {
            return DeleteAsync(TOPKEY(subType, rankDate), guid);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<bool> DropAsync(int subType, long rankDate)
        {
            return DropAsync(TOPKEY(subType, rankDate));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<int> CountAsync(int subType, long rankDate)
        {
            return CountAsync(TOPKEY(subType, rankDate));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<int> TruncateAsync(int subType, int capacity, long rankDate)
        {
            return TruncateAsync(TOPKEY(subType, rankDate), capacity);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<IRankEntry> QueryAsync(int subType, string guid, long rankDate, bool withMember)
        {
            return QueryAsync(TOPKEY(subType, rankDate), subType, guid, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<IRankEntry> QueryAsync(int subType, int rank, long rankDate, bool withMember)
        {
            return QueryAsync(TOPKEY(subType, rankDate), subType, rank, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<IEnumerable<IRankEntry>> QueryAsync(int subType, int from, int to, long rankDate, bool withMember)
        {
            return QueryAsync(TOPKEY(subType, rankDate), subType, from, to, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int subType, long from, long to, long rankDate, bool withMember)
        {
            // Both bounds go through the same encoding as stored values: the lower one with
            // joinTime 0, the upper one with joinTime 1.
            return QueryByScoreAsync(TOPKEY(subType, rankDate), subType, BuildSortValue(subType, from, 0), BuildSortValue(subType, to, 1), withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int subType, string guid, int above, int below, long rankDate, bool withMember)
        {
            return QueryAroundAsync(TOPKEY(subType, rankDate), subType, guid, above, below, withMember);
        }

        /// <summary>
        /// Returns up to above + below + 1 entries around guid, or null when the ranking is empty.
        /// An unranked guid gets the entries at the bottom of the ranking.
        /// </summary>
        protected virtual async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(string key, int subType, string guid, int above, int below, bool withMember)
        {
            // The loop repeats only when guid had a rank but is missing from the fetched window,
            // meaning the ranking moved between the two reads.
            while (true)
            {
                var target = await QueryAsync(key, subType, guid, false);
                int from = target?.Rank ?? 0;
                // An unranked guid is treated as one place past the last entry; for example, with
                // 20 entries, from becomes 21. An empty ranking leaves from at 0 and ends the
                // loop.
                if (from <= 0)
                {
                    from = await CountAsync(key);
                    if (from > 0) from++;
                }
                if (from <= 0) break;
                int range = above + below;
                // nFrom is a 1-based start rank and nTo is a count of entries. Example: above 2,
                // below 3, rank 10 gives range 5, nFrom 5 and nTo 10. The query below then covers
                // zero-based indexes 4 to 13, which are ranks 5 to 14.
                int nFrom = System.Math.Max(1, from - range), nTo;
                if (from <= range)
                {
                    nTo = from + range;
                }
                else
                {
                    nTo = 2 * range + (above == 0 ? 1 : 0);
                }
                var _from = nFrom - 1;
                var _to = _from + nTo - 1;
                var members = await QueryAsync(key, subType, _from, _to, withMember);
                var result = members as IList<IRankEntry>;
                var self = result.FirstOrDefault(v => v.Guid == guid);
                // The casts below assume QueryAsync returns RankMember[] when withMember is set
                // and RankRecord[] otherwise.
                if (target != null && self == null) continue;
                if (self == null)
                {
                    // For an unranked guid, at most the last range entries of the window are
                    // returned. Example: for 20 entries the window covers ranks 16 to 25, only 5
                    // entries exist, so all 5 come back.
                    return (result.Count > range) ? (withMember ? ((result as RankMember[]).Skip(result.Count - range)).ToArray() : ((result as RankRecord[]).Skip(result.Count - range)).ToArray()) : result;
                }
                if (result.Count <= (range + 1))
                {
                    return result;
                }
                from = result.IndexOf(self);
                int start = System.Math.Max(0, from - above);
                int end = from + below;
                // Near the end of the window, start moves back so that range + 1 entries can still
                // be taken. Continuing the rank-10 example: self is at index 5, so start is 3, and
                // indexes 3 to 8 give ranks 8 to 13.
                if (end >= result.Count) start -= (end - result.Count + 1);
                return withMember ? ((result as RankMember[]).Skip(start).Take(range + 1)).ToArray() : ((result as RankRecord[]).Skip(start).Take(range + 1)).ToArray();
            }
            return null;
        }
        #region application
        /// <summary>
        /// 如果达到规则就加入排行
        /// </summary>
        /// <param name="role"></param>
        /// <param name="subType"></param>
        /// <param name="score"></param>
        /// <param name="rankDate"></param>
        /// <param name="joinTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public async ETTask<bool> TryInsertAsync(Role role, int subType, long score, long rankDate, long joinTime)
        {
            // When CheckRule fails, the method returns false without touching Redis.
            if (CheckRule(role, subType, score, rankDate, joinTime))
            {
                return await TryInsertAsync(subType, role.Guid, score, rankDate, joinTime);
            }
            return false;
        }

        public virtual async ETTask ResolveAsync(int subType, RankMember member)
        {
            // The base version loads figures asynchronously. A missing figure leaves the member's
            // display fields unset.
            DData figure = await Api.Figure.GetAsync(member.Guid);
            if (figure != null)
            {
                Resolve(member, figure);
            }
        }

        public virtual ETTask ResolveAsync(int subType, RankMember[] members)
        {
            return Api.Figure.ResolveAsync(members, Selector, Resolve);
        }

        public virtual async ETTask TryUnlockAsync(Role role)
        {
            // The base GetUnlockScore returns 0, so nothing is inserted unless a subclass
            // overrides it. The insert uses subType 0, rankDate 0 and joinTime 0, and still has to
            // pass CheckRule.
            long unlock = GetUnlockScore(role);
            if (unlock > 0)
            {
                await TryInsertAsync(role, 0, unlock, 0, 0);
            }
        }

        #region balance
        public virtual async ETTask TryBalanceAsync(int subType, long rankDate, long balanceTime, IEnumerable<RankRecord> list, int balanceType)
        {
            // The config is looked up by this handler's Type. A missing config or bonus category
            // sends no mail.
            var config = RankConfigCategory.Instance.Get(Type);
            if (config != null)
            {
                var bonusCategory = GetBalanceBonusCategory(config, balanceType);
                if (bonusCategory != null)
                {
                    foreach (var data in list)
                    {
                        var bonusConfig = bonusCategory.GetRankBonus(subType, data.Rank);
                        // The loop stops at the first record whose rank has no bonus entry, so
                        // list must be in ascending rank order for every rewarded rank to be
                        // reached.
                        if (bonusConfig == null) break;
                        SendRankBonus(config, bonusConfig, data, rankDate, balanceTime, balanceType);
                    }
                }
            }
            await ETTask.CompletedTask;
        }

        protected virtual void SendRankBonus(RankConfig config, RankBonusConfig bonusConfig, RankRecord data, long rankDate, long bonusTime, int balanceType)
        {
            // Sends one personal mail per record to its Guid, attaching the bonus list, logged
            // under GetMailBonusLog, and dated at the balance time rather than now.
            MailComponentSystem.Post(Mail.Personal.Create(GetMailBonusTitle(config, data, rankDate, balanceType), GetMailBonusContent(config, data, rankDate, balanceType))
                .SetAttach(bonusConfig.GetBonusList(), GetMailBonusLog(config, balanceType))
                .SetSendTime(bonusTime), data.Guid);
        }

        protected virtual RankBonusConfigCategory GetBalanceBonusCategory(RankConfig config, int balanceType)
        {
            // Only Daily uses the daily bonus table; every other balanceType gets the regular one.
            if (balanceType == (int)BalanceType.Daily)
            {
                return config.GetDailyBonusCategory();
            }
            else
            {
                return config.GetBonusCategory();
            }
        }

        protected virtual string GetMailBonusLog(RankConfig config, int balanceType)
        {
            // In the base class, the log tag, title and content are all just the config name.
            return config.Name;
        }

        protected virtual string GetMailBonusTitle(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return config.Name;
        }

        protected virtual string GetMailBonusContent(RankConfig config, RankRecord record, long rankDate, int balanceType)
        {
            return config.Name;
        }
        #endregion balance

        #endregion application
        #region virtual
        protected virtual long GetUnlockScore(Role role)
        {
            return 0;
        }

        protected virtual bool CheckRule(Role role, int subType, long score, long rankDate, long joinTime)
        {
            // The base rule needs a positive score and the Rank feature unlocked on the role.
            return score > 0 && role.IsUnlock((int)OptionUnlockType.Rank);
        }

        /// <summary>
        /// Builds a DData with "list" holding the page and "mine" holding me's entry. from is a
        /// 1-based rank. Example: from 1 and count 50 query zero-based indexes 0 to 49.
        /// </summary>
        protected virtual async ETTask<DData> QueryWithMeAsync(int subType, int from, int count, long rankDate, string me)
        {
            var result = new DData(2);
            var _from = from - 1;
            var _to = _from + count - 1;
            var list = await QueryAsync(subType, _from, _to, rankDate, true);
            if (list != null)
            {
                // The page is queried with members, so it is resolved as RankMember[] before being
                // stored.
                await ResolveAsync(subType, list as RankMember[]);
                result.Set("list", list);
                if (!string.IsNullOrEmpty(me))
                {
                    bool fixme = false;
                    foreach (var e in list)
                    {
                        if (e.Guid == me)
                        {
                            fixme = true;
                            result.Set("mine", e);
                            break;
                        }
                    }
                    // When me is outside the page, its entry is fetched and resolved separately.
                    if (!fixme)
                    {
                        var record = await QueryAsync(subType, me, rankDate, true);
                        if (record != null)
                        {
                            result.Set("mine", record);
                            await ResolveAsync(subType, record as RankMember);
                        }
                    }
                }
            }
            // This also covers a null page. An unranked me still gets a placeholder member holding
            // only its Guid.
            if (!string.IsNullOrEmpty(me) && !result.ContainsKey("mine"))
            {
                result.Set("mine", new RankMember() { Guid = me });
            }
            return result;
        }
        #endregion virtual
        #region standard
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> QueryTopAsync(int subType, int count, long rankDate, string me)
        {
            return QueryWithMeAsync(subType, 1, count, rankDate, me);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> QueryRangeAsync(int subType, int from, int count, long rankDate, string me)
        {
            return QueryWithMeAsync(subType, from, count, rankDate, me);
        }

        public virtual async ETTask<int> InsertRawAsync(int subType, IDictionary<string, double> scores, long rankDate)
        {
            // Values are inserted exactly as given, with no BuildSortValue, so they must already
            // be encoded sort values, such as the ones GetRawAsync returns. Empty input returns 0
            // without a Redis call.
            if (scores == null || scores.Count == 0) return 0;
            long len = await InsertAsync(TOPKEY(subType, rankDate), scores);
            return (int)len;
        }

        public virtual ETTask<IDictionary<string, double>> GetRawAsync(int subType, int fromRank, int count, long rankDate)
        {
            // A count of 0 returns null, a negative count returns every entry, and a positive
            // count returns count entries starting at fromRank.
            if (count == 0) return null;
            return (count < 0) ? GetAllAsync(TOPKEY(subType, rankDate)) : GetRangeAsync(TOPKEY(subType, rankDate), fromRank, count);
        }

        public async ETTask<int> CopyToAsync(int subType, long rankDate, IRankHandler toHandler, int toSubType, long toRankDate, int count)
        {
            var handler = toHandler as ARankHandler;
            // A full copy on the same connection is done as a direct key copy.
            if (count < 0 && Redis == handler.Redis)
            {
                return await CopyAsync(TOPKEY(subType, rankDate), handler.TOPKEY(toSubType, toRankDate));
            }
            if (handler.RankKind < RankKind)
            {
                Log.Error($"{nameof(CopyToAsync)} not support rank kind from {RankKind} to {handler.RankKind}");
                return 0;
            }
            // Otherwise the raw encoded values are read from rank 1 (all of them if count is
            // negative) and inserted unchanged into the target. A count of 0 yields null and
            // returns 0.
            var scores = await GetRawAsync(subType, 1, count, rankDate);
            if (scores == null) return 0;
            var len = await handler.InsertRawAsync(toSubType, scores, toRankDate);
            return len;
        }
        #endregion standard

    }
}
