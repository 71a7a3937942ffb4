/*
 * Extension methods that run a cross-server ranked ladder season on a ZoneDanComponent. OnTimer
 * reads Timer.State: state 1 starts a season by rebuilding the members from last period's board
 * 1003, and state 2 settles boards 1003 and 23. Members live in Data.Members, and each score
 * change is written to board 1003 and, through TryInsertRank, to the per-server board 23 under the
 * current Timer.StartTime. A match request fills a candidate set by dan tier, marks both players
 * in BusyList and stores a ZoneDanBattle in Battles. The battle-over request or OnScan expiry
 * removes that battle and frees both players.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDanComponentSystem
    {
        /// <summary>
        /// Caps how many non-busy candidates a tier pass must gather to count as a success; the
        /// limit is min(Count - 1, 5), so with 3 members a pass needs 2.
        /// </summary>
        private const int MAX_MATE = 5;
        /// <summary>
        /// Compared with attacker.Defeat, which counts consecutive losses as attacker: a win resets
        /// it to 0 and a loss adds 1.
        /// </summary>
        private const int MAX_DEFEAT = 6;

        /// <summary>
        /// The null-conditional disposes let a repeated call pass without error, but Trace and the
        /// Timer-based queries will throw after this until a timer is created again.
        /// </summary>
        public static async ETTask Unload(this ZoneDanComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = null;
            self.Scanner?.Dispose();
            self.Scanner = null;
        }

        /// <summary>
        /// Reset uses the same CreateTimer call to rebuild the timer.
        /// </summary>
        public static void Ready(this ZoneDanComponent self)
        {
            CreateTimer(self);
        }

        /// <summary>
        /// Must finish before any method that reads self.Data, since every member, profile and
        /// season handler goes through it.
        /// </summary>
        public static async ETTask Init(this ZoneDanComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneDan>();
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, because removing from Battles while
        /// enumerating it would break the enumerator; RemoveBattle also frees both players from
        /// BusyList.
        /// </summary>
        private static void OnScan(this ZoneDanComponent self)
        {
            int time = DateMgr.Game.Now;
            List<long> expires = null;
            foreach (var kvp in self.Battles)
            {
                if (time < kvp.Value.ExpiredTime) continue;
                // Allocated lazily, only once the first expired battle is found.
                expires ??= new List<long>();
                expires.Add(kvp.Key);
            }
            if (expires != null)
            {
                foreach (long key in expires)
                {
                    RemoveBattle(self, key);
                }
            }
        }

        /// <summary>
        /// States other than 1 and 2 run no handler but are still copied to the profile; the copy
        /// happens after the handler is awaited.
        /// </summary>
        private static async ETTask OnTimer(this ZoneDanComponent self, ChainTimer timer)
        {
            int state = self.Timer.State;
            switch (state)
            {
                case 1:
                    await OnSeasonBegin(self, timer);
                    break;
                case 2:
                    await OnSeasonFinish(self, timer);
                    break;
            }

            self.Data.Profile.State = state;
        }

        /// <summary>
        /// Stamps the profile with this period's StartTime as Version before any seeding.
        /// </summary>
        private static async ETTask OnSeasonBegin(this ZoneDanComponent self, ChainTimer timer)
        {
            self.Trace(@"开始新赛季");

            var profile = self.Data.Profile;
            profile.State = timer.State;
            profile.Version = timer.StartTime;

            CrossServerConfig config = App.Config.CrossServer;
            if (config.IsWorking(timer.StartTime))
            {
                // Re-seeding runs only if last season left members, or if the zone's service
                // begins between the previous loop and this start; otherwise the already empty
                // member list is left as is.
                if (self.Data.Members.Count > 0 || config.BeginOfWorking(timer.PrevLoopsTime, timer.StartTime))
                {
                    ZoneDanMemberContainer members = self.Data.Members;
                    members.Clear();

                    long prevRankDate = timer.PrevLoopsTime;
                    // Reads ranks 1 to 1000 of the previous period (prevRankDate), not the new
                    // one.
                    RankRecord[] records = await Api.Rank.QueryRecordsAsync(1003, 1, 1000, prevRankDate);
                    if (records != null)
                    {
                        var dict = new Dictionary<int, Dictionary<string, int>>();
                        long rankDate = timer.StartTime;
                        foreach (var rank in records)
                        {
                            // The config chosen by last season's score and rank gives Reborn,
                            // which becomes the member's starting score for the new season.
                            ZoneDanConfig level = ZoneDanConfigCategory.Instance.GetConfig((int)rank.Score, rank.Rank);
                            // Resolves to the four-argument overload below, which also writes
                            // board 1003 with rankDate as both the rank date and join time.
                            members.AddMember(rank.Guid, level.Reborn, rankDate, rankDate);
                            AddDistScore(dict, rank.Guid, level.Reborn);
                        }
                        // Later pages are read only when the first page is full and its last
                        // entry's Reborn is still above 1000, the score new members join with
                        // elsewhere.
                        if (records.Length == 1000)
                        {
                            RankRecord last = records[records.Length - 1];
                            ZoneDanConfig lastLevel = ZoneDanConfigCategory.Instance.GetConfig((int)last.Score, last.Rank);
                            if (lastLevel.Reborn > 1000)
                            {
                                int times = 1;
                                while (true)
                                {
                                    // Page number times starts at times * 1000 + 1; for example
                                    // times = 1 reads ranks 1001 to 2000.
                                    records = await Api.Rank.QueryRecordsAsync(1003, times * 1000 + 1, 1000, prevRankDate);
                                    if (records != null)
                                    {
                                        bool finished = false;
                                        foreach (var rank in records)
                                        {
                                            int reborn = ZoneDanConfigCategory.Instance.GetConfig((int)rank.Score, rank.Rank).Reborn;
                                            // Seeding stops at the first record whose Reborn is
                                            // 1000 or less; records after it on this page and all
                                            // later pages are skipped.
                                            if (reborn <= 1000)
                                            {
                                                finished = true;
                                                break;
                                            }
                                            members.AddMember(rank.Guid, reborn, rankDate, rankDate);
                                            AddDistScore(dict, rank.Guid, reborn);
                                        }
                                        if (finished) break;
                                    }
                                    // A null or short page also ends paging.
                                    if (records == null || records.Length < 1000) break;
                                    times++;
                                }
                            }
                        }
                        // The Reborn scores gathered per server by AddDistScore are written to
                        // board 23 in one call for the new period.
                        await Api.Rank.TryInsertDistAsync(23, dict, rankDate, rankDate);
                    }
                    self.Trace($"玩家赛季积分已重置，{members.Count}名玩家自动加入！");
                }
            }
            else
            {
                // Outside the service window, members are dropped so no one carries over into the
                // period.
                self.Data.Members.Clear();
                self.Trace($"本期[{timer.StartTimeDesc}]不提供服务");
            }
        }

        /// <summary>
        /// Updates the score if the guid is already a member, otherwise adds it; either way it
        /// writes to board 1003 only, and board 23 is left to the caller.
        /// </summary>
        private static void AddMember(this ZoneDanMemberContainer self, string guid, int score, long rankDate, long joinTime)
        {
            ZoneDanMember member = self.GetMember(guid);
            if (member != null)
            {
                member.Score = score;
            }
            else
            {
                self.AddMember(guid, score);
            }
            Api.Rank.TryInsert(1003, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Balancing runs only when someone took part; the data transfer check below runs either
        /// way.
        /// </summary>
        private static async ETTask OnSeasonFinish(this ZoneDanComponent self, ChainTimer timer)
        {
            self.Trace(@"开始赛季结算");
            ZoneDanMemberContainer members = self.Data.Members;
            if (members.Count == 0)
            {
                self.Trace(@"参与玩家数量为0，无需结算");
            }
            else
            {
                self.Trace(@"开始排行结算");
                await Api.Rank.BalanceRankAsync(1003, timer.StartTime, timer.GetNodeTime(), 0);
                self.Trace(@"完成跨服排行结算");
                await Api.Rank.BalanceDistsRankAsync(23, timer.StartTime, timer.GetNodeTime(), 0);
                self.Trace(@"完成游戏服排行结算");
            }

            CrossServerConfig config = App.Config.CrossServer;
            // True when this zone stops serving between this start and the next loop, so its board
            // 1003 rows are copied to the merged target zone.
            if (config.EndOfWorking(timer.StartTime, timer.NextLoopsTime))
            {
                CrossServerConfig target = config.GetMergedTarget();
                self.Trace($"当前战区结束提供服务，由战区[{target.Id}]继续提供服务，开始转移数据");
                ZoneRankComponent rank = SingleComponent<ZoneRankComponent>.Instance;
                int count = await rank.TryCopyToAsync(target, 1003, timer.StartTime);
                self.Trace($"完成数据转移，共{count}条排行数据");
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Trace(this ZoneDanComponent self, string message)
        {
            // Dereferences Timer, so it throws if called after Unload.
            Log.Event($"[ZoneDan({self.Timer.StartTimeDesc})] {message}");
        }

        /// <summary>
        /// Writes the same score to board 1003 and board 23; joinTime defaults to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TryInsertRank(this ZoneDanComponent self, string guid, int score, long rankDate, long joinTime = 0)
        {
            Api.Rank.TryInsert(1003, guid, score, rankDate, joinTime);
            Api.Rank.TryInsertDist(23, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Only the board 1003 write is awaited; the board 23 write is the same synchronous call as
        /// in TryInsertRank.
        /// </summary>
        public static async ETTask TryInsertRankAsync(this ZoneDanComponent self, string guid, int score, long rankDate, long joinTime = 0)
        {
            await Api.Rank.TryInsertAsync(1003, guid, score, rankDate, joinTime);
            Api.Rank.TryInsertDist(23, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// Non-members are ignored; for a member the delta is added and the new total is written to
        /// both boards for the current period.
        /// </summary>
        public static void AddScore(this ZoneDanComponent self, string guid, int score)
        {
            ZoneDanMember member = self.Data.Members.GetMember(guid);
            if (member != null)
            {
                member.Score += score;
                TryInsertRank(self, guid, member.Score, self.Timer.StartTime);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool InSeason(this ZoneDanComponent self)
        {
            // State 1 is the value OnTimer handles as a season start.
            return self.Timer.State == 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> QueryIndexAsync(this ZoneDanComponent self, string guid)
        {
            // The query passes no period date, unlike the inserts.
            return await Api.Rank.QueryIndexAsync(1003, guid);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<IRankEntry> QueryRankAsync(this ZoneDanComponent self, string guid)
        {
            return await Api.Rank.QueryAsync(1003, guid);
        }

        public static async ETTask MSG_G2CS_ZONEDAN_REMOVE_BATTLE(this ZoneDanComponent self, DData args)
        {
            // An unknown id leaves everything unchanged.
            long id = args.QueryLong("id");
            self.RemoveBattle(id);
        }

        public static void RemoveBattle(this ZoneDanComponent self, long id)
        {
            // Frees both attacker and defender, so either may be matched again.
            if (self.Battles.TryGetValue(id, out var value))
            {
                self.Battles.Remove(id);
                self.BusyList.Remove(value.Attacker);
                self.BusyList.Remove(value.Defender);
            }
        }

        public static ZoneDanBattle GetBattle(this ZoneDanComponent self, long id)
        {
            // Callers treat a null result as an unknown battle.
            return self.Battles.GetValue(id);
        }

        public static void Reset(this ZoneDanComponent self)
        {
            // Drops the current period's board 1003 and clears the profile, but leaves
            // Data.Members untouched.
            Api.Rank.Drop(1003, self.Timer.StartTime);
            self.Data.Profile.Clear();
            CreateTimer(self);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsWorking(this ZoneDanComponent self)
        {
            return Api.Zone.IsWorking(self.Timer.StartTime);
        }

        public static async ETTask<DData> CMD_G2CS_ZONEDAN_JOIN(this ZoneDanComponent self, DData args)
        {
            // A version other than the current StartTime means the client asks about another
            // period: the board entry is returned, or rank 0 and score 1000 if there is none, and
            // nobody is enrolled.
            string guid = RadixHelper.UID(args.QueryLong("iid"));
            long version = args.QueryLong("version");
            if (version != self.Timer.StartTime)
            {
                IRankEntry entry = await self.QueryRankAsync(guid);
                if (entry != null)
                {
                    return new DData("rank", entry.Rank, "score", entry.Score);
                }
                return new DData("rank", 0, "score", 1000);
            }
            ZoneDanMember member = self.Data.Members.GetMember(guid);
            if (member != null)
            {
                int rank = await self.QueryIndexAsync(guid);
                return new DData("score", member.Score, "rank", rank);
            }
            else
            {
                // A new member joins at 1000; the reported rank is the new member count, which
                // assumes it is last, and sign flags the fresh enrollment.
                int score = 1000;
                self.Data.Members.AddMember(guid, score);
                TryInsertRank(self, guid, score, self.Timer.StartTime);
                return new DData("score", score, "rank", self.Data.Members.Count, "sign", true);
            }
        }

        public static async ETTask<DData> CMD_G2CS_ZONEDAN_MATE(this ZoneDanComponent self, DData args)
        {
            if (!self.IsWorking())
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            if (!self.InSeason())
            {
                return ResponseUtil.CommonError("ZoneDam_No_Time");
            }
            string guid = RadixHelper.UID(args.QueryLong("iid"));
            string name = args.QueryString("name");
            // Rejects a player who is already attacking, defending or mid-match.
            if (self.BusyList.Contains(guid))
            {
                self.Trace($"{name}/{guid}进行匹配时，有其它玩家进行挑战。");
                return ResponseUtil.CommonError("Ladder_Match_Error");
            }
            ZoneDanMemberContainer members = self.Data.Members;
            ZoneDanMember attacker = members.GetMember(guid);
            int atkRank = 0;
            if (attacker == null)
            {
                int score = 1000;
                attacker = members.AddMember(guid, score);
                TryInsertRank(self, guid, score, self.Timer.StartTime);
                // A freshly added attacker's rank is taken as the member count, without a board
                // query.
                atkRank = members.Count;
            }
            else
            {
                atkRank = await self.QueryIndexAsync(guid);
            }
            // At least one other member must exist to be matched.
            if (members.Count <= 1)
            {
                self.Trace($"{name}/{guid}/{atkRank}进行匹配时，没有其它玩家参与比赛。");
                return ResponseUtil.CommonError("Ladder_Match_Error");
            }

            int atkDan = ZoneDanConfigCategory.Instance.GetRank(attacker.Score, atkRank);

            // Candidates accumulate across passes because MateByDoubleRank never clears the set,
            // so a later pass starts from earlier finds.
            int limit = Math.Min(members.Count - 1, MAX_MATE);
            var candidates = new HashSet<string>();
            // After 6 or more straight losses, and when not in last place, tiers below the
            // attacker's are tried first, from atkDan - 1 down to 1 (only tier 1 when atkDan <=
            // 1), stopping at the first success.
            if (attacker.Defeat >= MAX_DEFEAT && atkRank < members.Count)
            {
                for (int i = atkDan <= 1 ? 1 : atkDan - 1; i > 0; i--)
                {
                    if (await self.MateByDoubleRank(candidates, guid, i, 0, limit))
                    {
                        break;
                    }
                }
            }
            if (candidates.Count <= 0)
            {
                // Widening trace for atkDan 5: tier 5 fails, then pairs (4,6), (3,7), (2,8) are
                // tried; the pass at times 3 still runs because the match call is evaluated before
                // times < 3 ends the loop.
                if (!await self.MateByDoubleRank(candidates, guid, atkDan, 0, limit))
                {
                    int times = 0;
                    do
                    {
                        times++;
                    }
                    while (!await self.MateByDoubleRank(candidates, guid, atkDan - times, atkDan + times, limit) && times < 3);

                    // Runs only when nothing was found at all: one more tier on each side per step
                    // with limit 1, until any candidate appears or both bounds are reached. A
                    // non-empty set that fell short of the limit skips this and is used as it is.
                    if (candidates.Count == 0)
                    {
                        for (int id = atkDan - times, upper = atkDan + times; id > 1 || upper < ZoneDanConfigCategory.Instance.MaxId;)
                        {
                            if (await self.MateByDoubleRank(candidates, guid, --id, ++upper, 1))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Checked again because the awaits above let another request make this player a
            // defender meanwhile.
            if (self.BusyList.Contains(guid))
            {
                self.Trace($"{name}/{guid}/{atkDan}进行匹配时，有其它玩家进行挑战2。");
                return ResponseUtil.CommonError("Ladder_Match_Error");
            }
            if (candidates.Count <= 0)
            {
                self.Trace($"{name}/{guid}/{atkDan}未匹配到任何玩家。");
                return ResponseUtil.CommonError("Ladder_Match_Error");
            }
            int matchCount = candidates.Count;
            // Reserved before the profile fetch, so concurrent requests cannot pick this attacker
            // while it waits.
            self.BusyList.Add(guid);
            DData figure;
            string target;
            do
            {
                // Each pick is marked busy before its profile is fetched. If the fetch fails,
                // every busy player, the failed pick included, is stripped from the candidates,
                // and then the pick is released.
                target = CommonUtil.SelectItem(RandomX.I, candidates);
                self.BusyList.Add(target);
                figure = await Api.Figure.GetAsync(target);
                if (figure != null) break;
                foreach (string busy in self.BusyList)
                {
                    candidates.Remove(busy);
                }
                self.BusyList.Remove(target);
            } while (candidates.Count > 0);
            if (figure == null)
            {
                // The attacker's reservation is released, since no battle will hold it.
                self.BusyList.Remove(guid);
                self.Trace($"{name}/{guid}/{atkDan}匹配到{matchCount}名玩家，获取玩家数据时失败。");
                return ResponseUtil.CommonError("Ladder_Match_Error");
            }
            var defender = members.GetMember(target);
            int defRank = await self.QueryIndexAsync(target);

            // Tiers are fixed at match time and stored in the battle; the settlement uses these,
            // not the tiers at battle end.
            int defDan = ZoneDanConfigCategory.Instance.GetRank(defender.Score, defRank);
            var battle = ZoneDanBattle.Create(guid, name, atkDan, target, figure.QueryString("n"), defDan, 10);
            // Both players stay in BusyList until this entry is removed by battle over, the remove
            // message or OnScan expiry.
            self.Battles[battle.ID] = battle;

            // The 8 passed matches the eight fields set below.
            DData result = new DData(8);
            result.Set("id", battle.ID);
            result.Set("target", target);
            result.Set("dist", figure.Query("dist")); // 对手所在的服务器
            result.Set("seed", IdGenerater.GenerateId()); // 随机种子
            result.Set("lrank", atkRank);
            result.Set("lscore", attacker.Score);
            result.Set("rrank", defRank);
            result.Set("rscore", defender.Score);
            
            return result;

        }

        public static async ETTask<DData> CMD_G2CS_ZONEDAN_BATTLE_OVER(this ZoneDanComponent self, DData args)
        {
            if (!self.IsWorking())
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            var battle = self.GetBattle(args.QueryLong("id"));
            if (battle == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Removed before the season check, so both players are freed even if the season has
            // already ended.
            self.RemoveBattle(battle.ID);
            bool isWin = args.QueryBoolean("win");
            if (!self.InSeason())
            {
                return ResponseUtil.CommonError("ZoneDam_No_Time");
            }
            
            var attacker = self.Data.Members.GetMember(battle.Attacker);
            var defender = self.Data.Members.GetMember(battle.Defender);
            var atkDan = ZoneDanConfigCategory.Instance.Get(battle.AtkRank);
            var defDan = ZoneDanConfigCategory.Instance.Get(battle.DefRank);
            int atkOri = attacker.Score;
            int defOri = defender.Score;
            // 变化的分数
            int atkScore = 0;
            int defScore = 0;
            int time = DateMgr.Game.Now;
            if (isWin)
            {
                // Winner gain is 1.8 × (BaseScore − 0.015 × (own − opponent)), truncated, at least
                // 1. Example: 1200 against 1000 with BaseScore 20 gives 1.8 × 17 = 30.6, so 30.
                atkScore = (int)(1.8f * (-0.015f * (atkOri - defOri) + atkDan.BaseScore));
                atkScore = Math.Max(atkScore, 1);
                attacker.Score += atkScore;
                attacker.Defeat = 0;
                // Loser change is −BaseScore − 0.015 × (own − opponent), at most 0. Example: 1000
                // against 1200 with BaseScore 20 gives 3 − 20 = −17.
                defScore = (int)(-0.015f * (defOri - atkOri) - defDan.BaseScore);
                defScore = Math.Min(defScore, 0);
                defender.Score += defScore;
                if (defender.Score <= 0)
                {
                    // Score is floored at 1 and the reported change becomes the real drop: a score
                    // of 10 losing 17 reaches −7, so the change becomes −9 and the score 1.
                    defScore += 1 - defender.Score;
                    defender.Score = 1;
                }
            }
            else
            {
                defScore = (int)(1.8f * (-0.015f * (defOri - atkOri) + defDan.BaseScore));
                defScore = Math.Max(defScore, 1);
                defender.Score += defScore;
                atkScore = (int)(-0.015f * (atkOri - defOri) - atkDan.BaseScore);
                atkScore = Math.Min(atkScore, 0);
                attacker.Score += atkScore;
                if (attacker.Score <= 0)
                {
                    atkScore += 1 - attacker.Score;
                    attacker.Score = 1;
                }
                // Only the attacker's streak changes; the defender's Defeat is never touched here.
                attacker.Defeat++;
            }
            using (MultiTask task = MultiTask.Create())
            {
                // Both writes run together and finish before the index queries, so the ranks
                // reflect the new scores.
                task.Add(self.TryInsertRankAsync(attacker.Guid, attacker.Score, self.Timer.StartTime, time));
                task.Add(self.TryInsertRankAsync(defender.Guid, defender.Score, self.Timer.StartTime, time));
                await task.Run();
            }
            int atkRank = await self.QueryIndexAsync(attacker.Guid);
            int defRank = await self.QueryIndexAsync(defender.Guid);
            int winChange = isWin ? atkScore : defScore;
            int loseChange = isWin ? defScore : atkScore;
            long lscore = args.QueryLong("lpower");
            long rscore = args.QueryLong("rpower");
            var resultSend = BattleResult.GetZoneDanBattleResult(battle, lscore, rscore, attacker.Score, defender.Score, winChange, loseChange, isWin, atkRank, defRank);
            var record = args.QueryData("record");
            record.Set("ZoneDan", resultSend);
            // 发送记录到游戏服，游戏服为玩家保存重放记录
            self.SendBattleRecord(attacker.Guid, defender.Guid, isWin, atkScore, false, record, time).Coroutine();
            self.SendBattleRecord(defender.Guid, attacker.Guid, !isWin, defScore, true, record, time).Coroutine();

            DData result = new DData("result", resultSend);
            result.Set("lrank", atkRank);
            result.Set("lscore", attacker.Score);
            result.Set("rrank", defRank);
            result.Set("rscore", defender.Score);
            return result;
        }

        /// <summary>
        /// 根据特定的段位匹配玩家
        /// </summary>
        public static async ETTask<bool> MateByDoubleRank(this ZoneDanComponent self, HashSet<string> results, string me, int dan1, int dan2, int limit)
        {
            // Both tiers feed the caller's set; the set is not cleared, so results from earlier
            // passes count toward the limit.
            await self.Select(results, me, dan1);
            await self.Select(results, me, dan2);
            if (results.Count > 0)
            {
                // Busy players are stripped only when something was found, and the pass succeeds
                // only if what remains reaches the limit.
                foreach (var busy in self.BusyList)
                {
                    results.Remove(busy);
                }

                if (results.Count >= limit) return true;
            }
            return false;
        }

        public static async ETTask Select(this ZoneDanComponent self, HashSet<string> results, string me, int dan)
        {
            // A dan with no config adds nothing.
            var config = ZoneDanConfigCategory.Instance.Get(dan);
            if (config != null)
            {
                if (config.IsSpecial)
                {
                    // Special tiers are read from the top config.Limit entries of the current
                    // period's board 1003, keeping entries whose score-and-rank tier equals dan.
                    var ranks = await Api.Rank.QueryRangeAsync(1003, 1, config.Limit, self.Timer.StartTime, false);
                    if (ranks != null)
                    {
                        int startScore = config.StartScore;
                        foreach (var rank in ranks)
                        {
                            // Reading stops at the first entry below StartScore; no entry after it
                            // is examined.
                            if (rank.Score < startScore) break;
                            int level = ZoneDanConfigCategory.Instance.GetRank((int)rank.Score, rank.Rank);
                            if (level == dan)
                            {
                                results.Add(rank.Guid);
                            }
                        }
                    }
                }
                else
                {
                    int startScore = config.StartScore;
                    int endScore = config.EndScore;
                    var members = self.Data.Members;
                    // Ordinary tiers scan every member, with both score bounds inclusive.
                    foreach (string guid in members.Keys)
                    {
                        int score = members.GetMember(guid).Score;
                        if (score >= startScore && score <= endScore)
                        {
                            results.Add(guid);
                        }
                    }
                }
                // The requester is never a candidate against itself.
                results.Remove(me);
            }
        }

        private static async ETVoid SendBattleRecord(this ZoneDanComponent self,
            string guid, string opponent, bool isWin, int score, bool isDefend, DData record, long time)
        {
            var oppData = await Api.Figure.GetAsync(opponent);
            // If the opponent's profile is missing, no record is sent.
            if (oppData == null) return;
            Api.LogRecord.Send("p11", guid,
                oppData.Query("n"), score, time, isWin, opponent, record,
                false, isDefend, oppData.Query("dist"),
                oppData.Query("ic"), oppData.Query("hf"), oppData.Query("tl"));
        }

        internal static void AddDistScore(Dictionary<int, Dictionary<string, int>> datas, string guid, int score)
        {
            // Groups guid-to-score pairs under the server id that RadixHelper.AppId derives from
            // the guid, the shape TryInsertDistAsync takes for board 23.
            CollectionHelper.Add(datas, RadixHelper.AppId(guid), guid, score);
        }
    }
}
