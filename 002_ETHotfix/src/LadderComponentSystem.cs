/*
 * Runs a weekly ladder: each joined role has a team record with a score, and records live in two
 * shared collections, Teams (kept sorted by LadderTeamData.Comparer, so a rank is the index plus
 * one) and TeamDict (keyed by actor id). Awake publishes the component as
 * LadderComponent.Instance; Init must then run to load balance times and teams from Redis, run any
 * daily or weekly balance that is due, and start the timers. A role goes through Join, then Match
 * (five opponent ids, with robot ids where too few real teams are near its score), then
 * LOAD_OPPONENT, which stores a seed and enemy on the Player. STARTBATTLE or BALANCEBATTLE then
 * turn that into a LadderBattle, which is settled through After_Battle, FinishBattle,
 * BalanceBattle and UpdateScore. Open battles are tracked in Battles by ID and in Player2Battles
 * by attacker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class LadderComponentSystem
    {
        /// <summary>
        /// Number of opponent ids in every match list; the downward fallback scan looks at twice
        /// this many entries (10).
        /// </summary>
        private const int MATCH_COUNT = 5;

        /// <summary>
        /// Sets the static instance that STARTBATTLE and BALANCEBATTLE use, then calls Load; Init
        /// is a separate async step that builds Teams.
        /// </summary>
        public static void Awake(this LadderComponent self)
        {
            LadderComponent.Instance = self;
            Load(self);
        }

        /// <summary>
        /// 加载排行组件, 外部进行加载
        /// </summary>
        public static async ETTask Init(this LadderComponent self)
        {
            // A missing or empty hash means a first start: both balance times are set to the
            // current day and week start and saved at once, so TryBalanceDaily and
            // TryBalanceWeekly find nothing due and no past bonuses run.
            DData dict = await Redis.COMMON.LoadDDataAsync(self.HASH_KEY);
            if (dict == null || dict.Count <= 0)
            {
                self.DailyBalanceTime = DateMgr.Game.GetDayStartTime();
                self.WeeklyBalanceTime = DateMgr.Game.GetWeekStartTime();
                await self.SaveAsync();
            }
            else
            {
                // Missing fields default to 0; with DailyBalanceTime 0, TryBalanceDaily treats
                // every one of its seven catch-up days as due.
                self.DailyBalanceTime = dict.QueryLong("bt_daily", 0);
                self.WeeklyBalanceTime = dict.QueryLong("bt_weekly", 0);
            }

            // Teams and TeamDict are replaced with new collections, so Init rebuilds the in-memory
            // teams only from the team hash, where each value is one exported team.
            DData teamsDict = await Redis.COMMON.LoadDDataAsync(self.TEAM_HASH_KEY);
            self.Teams = new List<LadderTeamData>();
            self.TeamDict = new Dictionary<long, LadderTeamData>();
            if (teamsDict != null)
            {
                foreach (var kv in teamsDict)
                {
                    self.AddTeam(kv.Value as DData);
                }
                // Sorted once after every restore rather than on each insert; ranks and Match's
                // neighbour search depend on this order.
                self.Teams.SortQ(LadderTeamData.Comparer);
            }
            // Balancing runs after teams are loaded because the weekly balance resets the score of
            // every loaded team.
            await self.TryBalanceDaily();
            await self.TryBalanceWeekly();

            long time = DateMgr.Game.Now;
            {
                long ts = DateMgr.Game.GetDayStartTime(time);
                // Delay in seconds until the next day start. Example: ts=1000000 and time=1003600
                // (one hour into the day) give tt=1000000+86400-1003600=82800, so the first event
                // fires after 82800000 ms and then every 86400000 ms; exactly at day start it
                // fires at once.
                long tt = time == ts ? 0 : ts + 86400 - time;
                self.Repeat(tt * 1000, 86400000, self.OnDailyEvent);
            }
            {
                long ts = DateMgr.Game.GetWeekStartTime();
                // Same calculation for the week: remaining seconds of a 604800-second week, then a
                // repeat every 604800000 ms.
                long tt = time == ts ? 0 : ts + 604800 - time;
                self.Repeat(tt * 1000, 604800000, self.OnWeeklyEvent);
            }

            // 每三分钟保存一次，随即前1分钟执行，避免与其他组件同时执行
            int sec = RandomX.I.Next(60);
            // OnScanEvent calls SaveTeam with check on, so each three-minute pass writes only
            // dirty teams.
            self.Repeat(sec * 1000, 180000, self.OnScanEvent);
        }

        /// <summary>
        /// 卸载排行组件
        /// </summary>
        public static async ETTask Unload(this LadderComponent self)
        {
            // 结算所有战斗
            if (self.Battles.Count > 0)
            {
                // Copied to an array first because BalanceBattle removes each battle from Battles
                // while the loop runs.
                LadderBattle[] battles = self.Battles.Values.ToArray();
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (LadderBattle battle in battles)
                    {
                        // No battle record is passed, so BalanceBattle only removes each battle
                        // and returns before any score changes.
                        task.Add(self.BalanceBattle(battle));
                    }
                    await task.Run();
                }
            }

            // 保存排行榜
            await self.SaveAsync();
            // check=false exports every team, not only dirty ones, so the whole team hash is
            // written on unload.
            await self.SaveTeamAsync(true);
        }

        /// <summary>
        /// 重置 - 测试, 清档
        /// </summary>
        [Conditional("DEBUG")]
        public static void Reset(this LadderComponent self)
        {
            // With reset=true the balance times jump to now without running bonuses, but the
            // weekly path still resets every team to 1000; calls to these DEBUG-conditional
            // methods are removed from builds without that symbol.
            self.TryBalanceDaily(true).Coroutine();
            self.TryBalanceWeekly(true).Coroutine();
        }

        [Conditional("DEBUG")]
        public static void Debug_DayBonus(this LadderComponent self)
        {
            // Runs the daily bonus for today against the previous day start and leaves
            // DailyBalanceTime unchanged.
            BonusDaily(DateMgr.Game.GetDayStartTime(), DateMgr.Game.GetDayStartTime() - 86400).Coroutine();
        }

        [Conditional("DEBUG")]
        public static void Debug_WeeklyBonus(this LadderComponent self)
        {
            // Runs the weekly rank balance with the week start as bonus time and the week start
            // minus 86400 as top time, and leaves WeeklyBalanceTime unchanged.
            BonusWeekly(DateMgr.Game.GetWeekStartTime(), DateMgr.Game.GetWeekStartTime() - 86400).Coroutine();
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static void Save(this LadderComponent self)
        {
            // Fire-and-forget; only the two balance times are written, under the same keys Init
            // reads.
            self.SaveAsync().Coroutine();
        }

        private static async ETTask SaveAsync(this LadderComponent self)
        {
            DData data = new DData();
            data.Set("bt_daily", self.DailyBalanceTime);
            data.Set("bt_weekly", self.WeeklyBalanceTime);
            await Redis.COMMON.SafeSaveDDataAsync(self.HASH_KEY, data);
        }

        /// <summary>
        /// 保存团队
        /// </summary>
        public static void SaveTeam(this LadderComponent self, bool check = true)
        {
            // Fire-and-forget wrapper; callers do not wait for the Redis write.
            self.SaveTeamAsync(check).Coroutine();
        }

        /// <summary>
        /// Each written team is keyed by its Guid; with check on only IsDirty teams go in, and when
        /// none qualify no Redis call is made.
        /// </summary>
        private static async ETTask SaveTeamAsync(this LadderComponent self, bool check = true)
        {
            DData data = new DData();
            foreach (var team in self.Teams)
            {
                if (team.IsDirty || !check)
                {
                    data.Set(team.Guid, team.Export());
                }
            }
            if (data.Count > 0)
            {
                await Redis.COMMON.SafeSaveDDataAsync(self.TEAM_HASH_KEY, data);
            }
        }

        /// <summary>
        /// 判定时间点是否有效
        /// </summary>
        public static bool IsValid(this LadderComponent self, long time)
        {
            // A time belongs to the current season when its week start equals WeeklyBalanceTime.
            // Example: after a weekly balance at W, a role whose Version is W-604800 is invalid,
            // so Join enrolls it again.
            return DateMgr.Game.GetWeekStartTime(time) == self.WeeklyBalanceTime;
        }


        /// <summary>
        /// 加入
        /// </summary>
        /// <returns>是否成功</returns>
        public static async ETTask<bool> Join(this LadderComponent self, Role role)
        {
            // Returns true only when the role was enrolled or re-enrolled and re-matched; callers
            // read true as "the client's data is stale" and resend lists.
            if (!role.IsUnlock(16))
            {
                return false;
            }
            // Both conditions are needed: a role stamped with the current season but with no team
            // record still goes on to get one.
            if (self.IsValid(role.LadderInfo.Version) && self.GetTeam(role.ActorId) != null)
            {
                return false;
            }

            role.LadderInfo.Version = self.WeeklyBalanceTime;

            // A new team starts at 1000 with attack and defence power both taken from the
            // LadderTeam power, is sorted in, and is inserted into rank 9 with now as its time.
            LadderTeamData data = self.GetTeam(role.ActorId);
            if (data == null)
            {
                int now = DateMgr.Game.Now;
                data = self.AddTeam(role.ActorId, 1000, role.GetTeam(TeamType.LadderTeam).Power, role.GetTeam(TeamType.LadderTeam).Power, now, true);
                self.SetScore(role, data.Score);
                Api.Rank.TryInsert(9, role.Guid, (long)data.Score, (long)now, 0L);
            }
            else
            {
                // A team kept from an earlier season (ResetTeams set its score back to 1000) only
                // has its score copied to the role.
                self.SetScore(role, data.Score);
            }
            // Every successful join rebuilds the role's opponent list.
            await self.Match(role);
            return true;
        }

        /// <summary>
        /// Updates only the role's copy of the score, not the team record. When a new maximum is
        /// reached, message 38 gets the gain; example: MaxScore 1200 and score 1230 sends 30.
        /// </summary>
        public static void SetScore(this LadderComponent self, Role role, int score)
        {
            role.LadderInfo.Score = score;

            // 最高记录
            if (score > role.LadderInfo.MaxScore)
            {
                int old = role.LadderInfo.MaxScore;
                role.LadderInfo.MaxScore = score;
                role.AddExtraMessage(38, score - old);
            }
        }

        /// <summary>
        /// Updates the team record, re-sorts, mirrors the score on the role and writes it to rank
        /// 9; roles without a team are left as they are.
        /// </summary>
        public static void SetTeamScore(this LadderComponent self, Role role, int score)
        {
            LadderTeamData data = self.GetTeam(role.ActorId);
            if (data != null)
            {
                int now = DateMgr.Game.Now;
                data.SetScore(score, now);
                self.Teams.SortQ(LadderTeamData.Comparer);
                role.LadderInfo.Score = score;

                Api.Rank.TryInsert(9, role.Guid, (long)score, (long)now, 0L);
            }
        }

        /// <summary>
        /// Restore path used by Init: actor ids must be distinct because Dictionary.Add throws on a
        /// repeated key.
        /// </summary>
        private static LadderTeamData AddTeam(this LadderComponent self, DData data)
        {
            LadderTeamData team = LadderTeamData.Restore(data);
            self.Teams.Add(team);
            self.TeamDict.Add(team.ActorId, team);
            return team;
        }

        /// <summary>
        /// Upsert: an existing team only gets its score and time set, and the power arguments are
        /// ignored; sort is optional so bulk callers can sort once.
        /// </summary>
        private static LadderTeamData AddTeam(this LadderComponent self, long actorId, int score, long power, long defPower, long time, bool sort = false)
        {
            LadderTeamData team = self.GetTeam(actorId);
            if (team != null)
            {
                team.SetScore(score, time);
            }
            else
            {
                team = LadderTeamData.Create(actorId, score, power, defPower, time);
                self.Teams.Add(team);
                self.TeamDict.Add(team.ActorId, team);
            }

            if (sort)
            {
                self.Teams.SortQ(LadderTeamData.Comparer);
            }

            return team;
        }

        public static void UpdatePower(this LadderComponent self, Role role, long power)
        {
            LadderTeamData team = self.GetTeam(role.ActorId);
            // Roles without a team are skipped through the null-conditional call.
            team?.UpdatePower(power);
        }

        /// <summary>
        /// 竞技匹配
        /// </summary>
        public static async ETTask Match(this LadderComponent self, Role role)
        {
            // Expects the role to have a team, since self_team.Score is read. Searching "up" walks
            // toward index 0 and "down" toward the end, using the list order set by Comparer.
            LadderTeamData self_team = self.GetTeam(role.ActorId);
            int index = self.Teams.IndexOf(self_team);
            List<LadderTeamData> teams = self.Teams;
            List<long> matchs = new List<long>(MATCH_COUNT);
            List<long> temp = new List<long>();

            int upMaxScore = self_team.Score + 250;
            int k;

            // 向上搜索两名
            int upCount = 0;
            // Collects every consecutive earlier team up to the first one scoring above self+250,
            // and does not stop at two.
            for (k = index - 1; k >= 0; k--)
            {
                if (teams[k].Score > upMaxScore)
                {
                    break;
                }
                temp.Add(teams[k].ActorId);
            }
            // At most two opponents come from above. Example: with score 1000 and four earlier
            // neighbours at 1010, 1100, 1240 and 1300, the scan stops at 1300, and two of the
            // first three are picked.
            upCount = Math.Min(temp.Count, 2);
            if (upCount > 0)
            {
                temp = RandomX.I.SelectItems(temp, upCount);
                foreach (long pid in temp)
                {
                    matchs.Add(pid);
                }
            }

            // 上方选点不足，则向上搜索5条数据
            if (matchs.Count < 2)
            {
                temp.Clear();
                for (k = index - 1; k >= 0; k--)
                {
                    if (temp.Count >= MATCH_COUNT)
                    {
                        break;
                    }
                    temp.Add(teams[k].ActorId);
                }
                foreach (long pid in matchs)
                {
                    temp.Remove(pid);
                }
                // Only enough to bring the upper picks up to two.
                int uc = Math.Min(temp.Count, 2 - matchs.Count);
                if (uc > 0)
                {
                    temp = RandomX.I.SelectItems(temp, uc);
                    foreach (long pid in temp)
                    {
                        matchs.Add(pid);
                    }
                }
            }

            // temp was replaced by SelectItems results, so it is cleared before the downward scan.
            temp.Clear();

            // 向下搜索
            int downMinScore = self_team.Score - 250;
            int downCount;
            int c = teams.Count;
            // Collects consecutive later teams until the first one scoring below self-250.
            for (k = index + 1; k < c; k++)
            {
                if (teams[k].Score < downMinScore)
                {
                    break;
                }
                temp.Add(teams[k].ActorId);
            }
            // Downward picks fill all remaining slots, so with no upper picks up to five can come
            // from below.
            downCount = Math.Min(temp.Count, MATCH_COUNT - matchs.Count);
            if (downCount > 0)
            {
                temp = RandomX.I.SelectItems(temp, downCount);
                foreach (long pid in temp)
                {
                    matchs.Add(pid);
                }
            }

            if (matchs.Count < MATCH_COUNT)
            {
                // 向下不足，则向下搜索10条数据
                temp.Clear();
                // Fallback: the ten nearest later teams regardless of score; the entry is added
                // before the size check, so exactly ten are taken when available.
                for (k = index + 1; k < c; k++)
                {
                    temp.Add(teams[k].ActorId);
                    if (temp.Count >= MATCH_COUNT * 2)
                    {
                        break;
                    }
                }
                // Removing ids picked earlier stops a team from appearing twice.
                foreach (long pid in matchs)
                {
                    temp.Remove(pid);
                }
                int shortCount = Math.Min(temp.Count, MATCH_COUNT - matchs.Count);
                if (shortCount > 0)
                {
                    temp = RandomX.I.SelectItems(temp, shortCount);
                    foreach (long pid in temp)
                    {
                        matchs.Add(pid);
                    }
                }

                // Remaining slots get generated ids that have no team in TeamDict, which is how
                // IsJoin and GetMatchTeam later treat them as robots. Example: as the top team of
                // three, two real teams come from below, the fallback adds none new, and three
                // robot ids fill the list.
                while (matchs.Count < MATCH_COUNT)
                {
                    // 本阶全体不足5个, 以机器人补足
                    matchs.Add(IdGenerater.GenerateId(0));
                }
            }

            // Snapshots the role's team level, level and match time with the list; MatchTime
            // drives the cooldown in CMD_LADDER_MATCHBATTLE.
            role.LadderInfo.LadderUnitLevel = role.GetTeam(TeamType.LadderTeam).GetAverageLevel();
            role.LadderInfo.LadderLevel = role.Level;
            role.LadderInfo.MatchTime = DateMgr.Game.Now;
            role.LadderInfo.Matchs = matchs;

            // Nothing above awaits, so the method completes synchronously.
            await ETTask.CompletedTask;
        }

        public static async ETTask<List<DData>> GetMatchInfos(this LadderComponent self, Role role)
        {
            // Matches lazily when the role has no list yet.
            if (role.LadderInfo.Matchs == null)
            {
                await self.Match(role);
            }

            List<long> matchs = role.LadderInfo.Matchs;
            int selfScore = role.LadderInfo.Score;

            // 获取匹配玩家
            List<DData> datas = new List<DData>(MATCH_COUNT);
            foreach (long pid in matchs)
            {
                // Opponent infos are fetched one after another, in match-list order.
                datas.Add(await self.GetMatchTeam(pid, selfScore));
            }
            return datas;
        }

        /// <summary>
        /// 获取匹配玩家信息
        /// </summary>
        public static async ETTask<DData> GetMatchTeam(this LadderComponent self, long actorId, int score = 0)
        {
            DData data = new DData(7);
            LadderTeamData team = self.GetTeam(actorId);
            if (team == null)
            {
                // Robot path: the score is drawn from RandomX.Get(actorId) in [max(0, score-250),
                // score+250], the same window and generator BalanceBattle uses for a robot
                // defender. Example: score 100 gives 0..350.
                using (var select = RandomX.Get(actorId))
                {
                    data.Set("actorId", actorId);
                    data.Set("score", select.Select(Math.Max(0, score - 250), score + 250));
                    // Reseeded with the robot id after the score draw, before name, icon and frame
                    // are filled.
                    select.SetSeed(actorId);
                    data.Set("name", BattleHelper.GetRobotName(actorId));
                    data.Set("icon", BattleHelper.GetRobotIcon(actorId));
                    data.Set("frame", BattleHelper.GetRobotFrame(actorId));
                    // Robots always report power 1000 and carry isRobot so the client can tell
                    // them apart.
                    data.Set("power", 1000L);
                    data.Set("isRobot", true);
                }
            }
            else
            {
                string guid = RadixHelper.UID(actorId);
                data.Set("actorId", actorId);
                data.Set("score", team.Score);
                data.Set("power", team.Power);
                // Name, icon and frame for a real team are written into data by the resolve
                // callback.
                await Api.Figure.ResolveAsync(guid, data, (DData a, string name, int icon, int frame) =>
                {
                    a.Set("name", name);
                    a.Set("icon", icon);
                    a.Set("frame", frame);
                });
            }
            return data;
        }

        /// <summary>
        /// 请求排行
        /// </summary>
        public static async ETTask<int> QueryRank(this LadderComponent self, string guid, long time = 0)
        {
            // Zero or a negative time means the current season.
            time = time <= 0 ? self.WeeklyBalanceTime : time;
            int rank = await Api.Rank.QueryIndexAsync(9, guid, time);
            return rank;
        }

        /// <summary>
        /// 开始战斗
        /// </summary>
        public static async ETTask<LadderBattle> BeginBattle(this LadderComponent self, Role role, long actorId, long seed)
        {
            // Any open battle for the role is finished first as a loss with no record;
            // BalanceBattle then only removes it, so starting a battle replaces a pending one
            // without changing scores.
            await self.FinishBattle(role, false);
            LadderBattle battle = new LadderBattle
            {
                ID = seed,
                Attacker = role.ActorId,
                Defender = actorId,
                BeginTime = DateMgr.Game.Now,
                IsRobot = !self.IsJoin(actorId),
            };
            self.AddBattle(battle);
            return battle;
        }

        private static void AddBattle(this LadderComponent self, LadderBattle battle)
        {
            // Indexed twice: Battles by seed for Unload, and Player2Battles by attacker for
            // GetBattleByPlayer; a newer battle overwrites the attacker's entry.
            self.Battles[battle.ID] = battle;
            self.Player2Battles[battle.Attacker] = battle;
        }

        /// <summary>
        /// 是否参加了排位赛
        /// </summary>
        public static bool IsJoin(this LadderComponent self, long actorId)
        {
            return self.TeamDict.ContainsKey(actorId);
        }

        /// <summary>
        /// 结束战斗
        /// </summary>
        public static async ETTask<LadderBattle> FinishBattle(this LadderComponent self, Role role, bool isWin, DData battleRecord = null)
        {
            // Returns null when the role has no open battle, and the bonus below is then skipped.
            LadderBattle battle = self.GetBattleByPlayer(role.ActorId);
            if (battle == null)
            {
                return null;
            }
            // The winner is set from isWin before settlement, which BalanceBattle reads.
            battle.Winner = isWin ? battle.Attacker : battle.Defender;
            battle = await self.BalanceBattle(battle, battleRecord);
            if (isWin)
            {
                // Picks a config id in 1..Count, so the bonus config ids must run contiguously
                // from 1; the bonus is granted even when settlement returned early.
                int rank = RandomX.I.Next(LadderBonusConfigCategory.Instance.Count);
                var bonus = LadderBonusConfigCategory.Instance.Get(rank + 1);
                var bonusInfos = bonus.GetBonusInfos();
                role.GiveBonus(bonusInfos, "竞技场");
            }

            return battle;
        }

        private static async ETTask<LadderBattle> BalanceBattle(this LadderComponent self, LadderBattle battle, DData battleRecord = null)
        {
            // The battle is removed before the early returns, so an abandoned or out-of-season
            // battle is dropped without changing scores.
            self.RemoveBattle(battle.ID);

            if (battleRecord == null || battleRecord.Count <= 0)
            {
                return battle;
            }

            // A battle begun before the current season started changes no score.
            if (!self.IsValid(battle.BeginTime))
            {
                return battle;
            }

            // Score times are stamped with the battle's begin time.
            battle.FinishTime = battle.BeginTime;
            if (!battle.IsFinish)
            {
                battle.Winner = battle.Defender;
            }

            LadderTeamData atkTeam = self.GetTeam(battle.Attacker);
            // Ranks before settlement, 1-based; a robot defender keeps defRank 0.
            int atkRank = self.Teams.IndexOf(atkTeam) + 1;
            int atkScore = atkTeam.Score;
            int defRank = 0;

            int defScore;
            if (battle.IsRobot)
            {
                using (RandomX select = RandomX.Get(battle.Defender))
                {
                    // Recomputes the robot's score from its id and the attacker's score, matching
                    // what GetMatchTeam showed when the role's score equals the team score.
                    defScore = select.Select(Math.Max(0, atkScore - 250), atkScore + 250);
                }
            }
            else
            {
                LadderTeamData defTeam = self.GetTeam(battle.Defender);
                defScore = defTeam.Score;
                defRank = self.Teams.IndexOf(defTeam) + 1;
            }

            // 胜方加积分
            // 败方扣积分

            bool isAtkWin = battle.Winner == battle.Attacker;
            // BalanceScore is from the attacker's side: positive on a win, and usually negative on
            // a loss since GetLoseScore mostly returns negatives; the defender gets its negation.
            battle.BalanceScore = isAtkWin ? self.GetWinScore(atkScore, defScore) : self.GetLoseScore(atkScore, defScore);

            using (MultiTask task = MultiTask.Create())
            {
                // Attacker and defender scores update concurrently; a robot defender has no team,
                // so only the attacker changes.
                task.Add(self.UpdateScore(battle, battle.Attacker, atkScore, isAtkWin, battle.BalanceScore));
                if (!battle.IsRobot)
                {
                    task.Add(self.UpdateScore(battle, battle.Defender, defScore, !isAtkWin, -battle.BalanceScore));
                }
                await task.Run();
            }

            // Sorted after both scores change so the after-ranks below reflect the new scores.
            self.Teams.SortQ(LadderTeamData.Comparer);

            // 战斗记录
            BattleResult result = await BattleResult.GetLadderBattleResult(self, battle, defScore, atkRank, self.Teams.IndexOf(atkTeam) + 1, battle.BalanceScore, -battle.BalanceScore, isAtkWin);
            // The defender's after-rank is 0 for robots, next to its before-rank from
            // pre-settlement.
            result.Defer.Rank = battle.IsRobot ? 0 : self.Teams.IndexOf(self.GetTeam(battle.Defender)) + 1;
            result.Defer.BeforeRank = defRank;

            // The result is stored in the record under "LadderInfo", which After_Battle reads
            // back.
            battleRecord.Set("LadderInfo", result);
            battle.Record = battleRecord;

            using (MultiTask task = MultiTask.Create())
            {
                // Log entries are written for each side that has a team.
                task.Add(self.AfterUpdateScore(battle, battle.Attacker, isAtkWin, battleRecord, false));
                if (!battle.IsRobot)
                {
                    task.Add(self.AfterUpdateScore(battle, battle.Defender, !isAtkWin, battleRecord, true));
                }
                await task.Run();
            }

            return battle;
        }

        private static async ETTask UpdateScore(this LadderComponent self, LadderBattle battle, long actorId, int score, bool isWinner, int addScore)
        {
            LadderTeamData data = self.GetTeam(actorId);
            if (data == null)
            {
                return;
            }

            // Scores never go below zero. Example: 15 with -20 becomes 0.
            score = Math.Max(0, score + addScore);
            data.SetScore(score, battle.FinishTime);

            // 更新战绩
            SingleComponent<PlayerComponent>.Instance.Push(actorId, "PushLadderResult", new DData("score", score, "time", battle.FinishTime, "win", isWinner));
            // The role is pushed its new score and the rank 9 entry is updated with the battle
            // time.
            await Api.Rank.TryInsertAsync(9, data.Guid, (long)score, battle.FinishTime, 0L);
        }

        private static async ETTask AfterUpdateScore(this LadderComponent self, LadderBattle battle, long actorId, bool isWinner, DData battleRecord, bool isDefend)
        {
            LadderTeamData data = self.GetTeam(actorId);
            if (data == null)
            {
                return;
            }
            if (battle.IsRobot)
            {
                string targetName = BattleHelper.GetRobotName(battle.Defender);
                // A robot opponent's name comes from BattleHelper and its guid from its id; both
                // sides record BalanceScore with the same sign.
                self.Record(data.Guid, targetName, battle.BalanceScore, battle.FinishTime, isWinner, RadixHelper.UID(battle.Defender), battleRecord, true, isDefend);
            }
            else
            {
                // 对方一方
                long other = actorId == battle.Attacker ? battle.Defender : battle.Attacker;
                // Real opponents get their display name looked up by guid.
                string guid = RadixHelper.UID(other);
                self.Record(data.Guid, await Api.Figure.GetNameAsync(guid), battle.BalanceScore, battle.FinishTime, isWinner, guid, battleRecord, false, isDefend);
            }
        }

        private static void Record(this LadderComponent self, string receiver, params object[] args)
        {
            // Every ladder log entry goes to the "p1" channel, which ResetTeams clears per team
            // and After_Battle loads.
            SingleComponent<LogRecordComponent>.Instance.Record("p1", receiver, args);
        }

        public static void Sync(this LadderComponent self, Role role)
        {
            // The team score is copied to the role only when the role's version is in the current
            // season.
            if (!self.IsValid(role.LadderInfo.Version))
            {
                return;
            }
            LadderTeamData team = self.GetTeam(role.ActorId);
            if (team != null)
            {
                role.LadderInfo.Score = team.Score;
            }
        }

        /// <summary>
        /// 计算战斗胜利的结算积分
        /// </summary>
        public static int GetWinScore(this LadderComponent self, int atk, int def)
        {
            int result = 0;
            if (atk >= def)
            {
                // Even or higher attacker: 30 minus the squared 0.007-scaled gap, floored at 10.
                // Example: atk 1200, def 1000 gives 30-1.96=28.04, so 28; a gap of about 639 or
                // more gives 10.
                result = Math.Max(10, (int)(-1 * Math.Pow((double)(0.007f * (def - atk)), 2) + 30));
            }
            else
            {
                // Lower attacker: 30 plus the squared 0.020-scaled gap, capped at 100. Example: a
                // 200 gap gives 30+16=46; about 419 or more gives 100.
                result = Math.Min(100, (int)(Math.Pow((double)(0.020f * (def - atk)), 2) + 30));
            }
            return result;
        }

        /// <summary>
        /// 计算战斗失败的结算积分
        /// </summary>
        public static int GetLoseScore(this LadderComponent self, int atk, int def)
        {
            int result = 0;
            if (atk >= def)
            {
                // Even or higher attacker loses 1.03^(0.1×(atk-def+50))+10, capped at a loss of
                // 20. Example: equal scores give 1.03^5+10≈11.16, so -11; atk 1200, def 1000 gives
                // 1.03^25+10≈12.09, so -12.
                result = Math.Max(-20, (int)((Math.Pow(1.03f, (double)(0.100f * -(def - atk - 50))) + 10) * -1));
            }
            else
            {
                // Lower attacker: log base 1.35 of (gap×0.2+50), minus 25, truncated toward zero.
                // Example: a 100 gap gives log(70)≈14.16, so -10; a larger gap gives a smaller
                // loss.
                result = (int)(Math.Log((double)((def - atk) * 0.2f + 50f), 1.35f) - 25);
            }
            return result;
        }

        private static async ETTask TryBalanceDaily(this LadderComponent self, bool reset = false)
        {
            int time = DateMgr.Game.GetDayStartTime();
            // Skips when today was already balanced, unless reset forces it.
            if (self.DailyBalanceTime >= time && !reset)
            {
                return;
            }
            Log.Info($"竞技场每日结算{time}");

            long lastTime = self.DailyBalanceTime;
            self.DailyBalanceTime = time;
            if (!reset)
            {
                // The new time is saved before the catch-up bonuses run.
                self.Save();

                // 回溯最多7天
                int count = 7;
                // Walks offsets 6 down to 0 and pays each day start later than the old balance
                // time. Example: last balance two days before today's start T pays T-86400 and T,
                // each against its previous day.
                while (count > 0)
                {
                    count--;
                    int logTime = time - 86400 * count;
                    if (lastTime < logTime)
                    {
                        await BonusDaily(logTime, logTime - 86400);
                    }
                }
            }
        }

        private static async ETTask TryBalanceWeekly(this LadderComponent self, bool reset = false)
        {
            int time = DateMgr.Game.GetWeekStartTime();
            // Skips when this week is already balanced, unless reset.
            if (self.WeeklyBalanceTime >= time && !reset)
            {
                return;
            }
            Log.Info($"竞技场赛季结算{time}");

            self.WeeklyBalanceTime = time;
            self.Save();

            // Teams are reset even in reset mode; only the rank bonus is skipped.
            self.ResetTeams();

            if (!reset)
            {
                // Balances the week that just ended, from time-604800 to time.
                await BonusWeekly(time, time - 604800);
            }
        }

        private static void ResetTeams(this LadderComponent self)
        {
            // 积分重置
            int score = 1000;
            var handler = SingleComponent<LogRecordComponent>.Instance.Get("p1");
            int bias = 0;
            long minTime = self.WeeklyBalanceTime - 604800L;
            foreach (var team in self.Teams)
            {
                // All scores become 1000 with times minTime+0, +1, and so on in current list
                // order, so equal scores keep the previous ordering through their times.
                long time = minTime + bias++;
                team.SetScore(score, time);
                // Each team is re-entered into rank 9 at 1000, its log records are cleared, and
                // its role is told a new season began.
                Api.Rank.TryInsert(9, team.Guid, (long)score, self.WeeklyBalanceTime, time);
                handler.Clear("p1", team.Guid);

                // 推送排位赛新赛季
                SingleComponent<PlayerComponent>.Instance.Push(team.ActorId, "PushLadderSeason");
            }
            self.Teams.SortQ(LadderTeamData.Comparer);
            // Writes every team, since each score changed.
            self.SaveTeam(false);
        }

        private static void ClearTeams(this LadderComponent self)
        {
            // Removes the Redis team hash without waiting and clears both in-memory collections
            // together.
            Redis.COMMON.SafeRemoveKeyAsync(self.TEAM_HASH_KEY).Coroutine();
            self.Teams.Clear();
            self.TeamDict.Clear();
        }
        /// <summary>
        /// 排位赛每日奖励
        /// </summary>
        private static async ETTask BonusDaily(long bonusTime, long topTime)
        {
            // Takes the top three for topTime, clears yesterday's record and sets it only when
            // records came back; the final call passes 1, BonusWeekly passes 0.
            RankRecord[] tops = await Api.Rank.QueryTopRecordsAsync(9, 3, topTime);
            GameWorldSystem.ClearYesterdayLadderRecord(GameWorld.I);
            if (tops != null)
            {
                GameWorldSystem.SetYesterdayLadderRecord(GameWorld.I, tops);
            }
            await Api.Rank.BalanceRankAsync(9, topTime, bonusTime, 1);
        }

        /// <summary>
        /// 排位赛赛季结算
        /// </summary>
        private static async ETTask BonusWeekly(long bonusTime, long topTime)
        {
            await Api.Rank.BalanceRankAsync(9, topTime, bonusTime, 0);
        }


        #region ----- 定时器 -----

        /// <summary>
        /// 排行组件处理跨天逻辑
        /// </summary>
        private static void OnDailyEvent(this LadderComponent self)
        {
            // Skips when Teams has not been built yet.
            if (self.Teams == null)
            {
                return;
            }

            // TryBalanceDaily decides whether a new day actually started; the timer only triggers
            // the check.
            TryBalanceDaily(self).Coroutine();
        }

        /// <summary>
        /// 排行组件处理跨周逻辑
        /// </summary>
        private static void OnWeeklyEvent(this LadderComponent self)
        {
            if (self.Teams == null)
            {
                return;
            }

            // TryBalanceWeekly decides whether a new week started.
            self.TryBalanceWeekly().Coroutine();
        }

        /// <summary>
        /// 排行组件flush
        /// </summary>
        private static void OnScanEvent(this LadderComponent self)
        {
            if (self.Teams == null)
            {
                return;
            }

            // Default check is on, so only dirty teams are written.
            self.SaveTeam();
        }

        #endregion


        /// <summary>
        /// 检测数据版本是否准确
        /// 检测加入
        /// </summary>
        public static async ETTask<DData> CMD_LADDER_CHECKVERSION(this LadderComponent self, Role role, DData args)
        {
            // Join's result is ignored; the reply is always success.
            await self.Join(role);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 刷新竞技场
        /// </summary>
        public static async ETTask<DData> CMD_LADDER_REFRESH(this LadderComponent self, Role role, DData args)
        {
            if (!role.IsUnlock(16))
            {
                // Locked roles get an empty list and rank 0 instead of an error.
                return new DData
                {
                    { "players", new List<DData>()},
                    { "rank", 0}
                };
            }
            await self.Join(role);
            DData result = new DData(2);

            List<long> matchs = role.LadderInfo.Matchs;
            if (matchs != null && matchs.Count > 0)
            {
                // In tutorial mode the first opponent becomes id 999; unless that id has a team,
                // GetMatchTeam builds robot info for it. The stored list itself is changed.
                bool tutorial = args?.QueryBoolean("isTutorial", false) ?? false;
                if (tutorial)
                {
                    matchs[0] = 999;
                    role.LadderInfo.Matchs = matchs;
                }
            }

            result.Set("players", await self.GetMatchInfos(role));
            // Rank is for the current season.
            result.Set("rank", await self.QueryRank(role.Guid));
            return result;
        }

        public static async ETTask<DData> CMD_LADDER_MATCHBATTLE(this LadderComponent self, Role role, DData args)
        {
            if (!role.IsUnlock(16))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            // Rejects a new match within 3 seconds of the last one.
            if (DateMgr.Game.Now - role.LadderInfo.MatchTime < 3)
            {
                return ResponseUtil.CommonError("Ladder_Match_TimeCool");
            }
            // Join already re-matches when it returns true; otherwise Match runs here, so the
            // reply always has a fresh list.
            bool join = await self.Join(role);
            if (!join)
            {
                await self.Match(role);
            }
            DData result = new DData(1);

            result.Set("players", await self.GetMatchInfos(role));
            return result;
        }

        /// <summary>
        /// 查看对手
        /// </summary>
        public static async ETTask<DData> CMD_LADDER_VIEW_TEAM(this LadderComponent self, Role role, DData args)
        {
            // Loads the LadderTeam of the actorId argument.
            DData team = await SingleComponent<PlayerComponent>.Instance.GetPlayerTeam(args.QueryLong("actorId"), TeamType.LadderTeam);
            return new DData("team", team);
        }

        /// <summary>
        /// 跳转战斗
        /// </summary>
        public static async ETTask<DData> CMD_LADDER_LOAD_OPPONENT(this LadderComponent self, Role role, DData args)
        {
            // 更新缓存
            bool join = await self.Join(role);
            // A true Join means the role was stale, so a new list is returned marked expired
            // instead of loading an opponent.
            if (join)
            {
                DData result = new DData();
                result.Set("expired", true);
                result.Set("players", await self.GetMatchInfos(role));
                result.Set("rank", await self.QueryRank(role.Guid));
                return result;
            }

            // 确认是否满足排行榜条件
            long actorId = args.QueryLong("actorId");
            List<long> matchs = role.LadderInfo.Matchs;

            // The opponent must be in the role's current match list; otherwise the client gets a
            // refreshed list marked expired.
            if (matchs == null || !matchs.Contains(actorId))
            {
                // 对手不存在
                DData result = new DData();
                result.Set("expired", true);
                result.Set("players", await self.GetMatchInfos(role));
                result.Set("rank", await self.QueryRank(role.Guid));
                return result;
            }

            long seed = IdGenerater.GenerateId();
            bool isRobot = !self.IsJoin(actorId);
            DData enemy;
            if (isRobot)
            {
                // Robots get generated battle data from LadderHelper; real opponents load their
                // LadderTeam.
                enemy = SingleComponent<LadderHelper>.Instance.GenerateRobot(role.Player, actorId);
            }
            else
            {
                enemy = await SingleComponent<PlayerComponent>.Instance.GetPlayerTeam(actorId, TeamType.LadderTeam);
            }

            // Seed and enemy are stored on the Player for STARTBATTLE and BALANCEBATTLE to read
            // back.
            role.Player.AddBattle(BattleType.Ladder, seed, enemy);

            DData data = new DData("seed", seed);
            if (isRobot)
            {
                // Robot replies carry only the seed; LADDER_JUMP_BATTLE adds robot opponent data
                // itself.
                return data;
            }

            data.SetData("opponent", enemy);

            return data;
        }

        public static async ETTask<DData> CMD_LADDER_CHECKBATTLE(this LadderComponent self, Role role, DData args)
        {
            // 更新版本，防止读取战斗与本服互斥
            bool join = await self.Join(role);
            // A stale role gets a new list marked expired instead of a battle check.
            if (join)
            {
                DData result = new DData();
                result.Set("expired", true);
                result.Set("players", await self.GetMatchInfos(role));
                result.Set("rank", await self.QueryRank(role.Guid));
                return result;
            }

            // 战斗次数检查
            int max = role.LadderInfo.GetMaxFreeBattleTimes();
            // Beyond the free count, item 1217 must be held; After_Battle consumes it.
            if (role.LadderInfo.BattleCount >= max && role.GetItemNum(1217) <= 0)
            {
                return ResponseUtil.CommonError("Ladder_Match_AmountEmpty");
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 开始战斗，这里只校验队伍，合法性
        /// </summary>
        public static async ETTask<DData> CMD_LADDER_STARTBATTLE(this LadderComponent self, Role role, DData args)
        {
            // Battles are refused when the current time is not in the recorded season.
            if (!self.IsValid(DateMgr.Game.Now))
            {
                return ResponseUtil.CommonError("Arena_Season_Over");
            }

            BattleType battleType = BattleType.Ladder;
            Player player = role.Player;
            // 服务端读取战斗，默认以前Player在LoadOpponent时生成的ID和内存存储的战斗信息
            long id = player.GetBattleSeed(battleType);
            DData enemy = player.GetBattleEnemy(battleType);
            long actorId = enemy.QueryLong("ActorId");

            // 服务器填充一次战斗信息
            LadderBattle battle = await LadderComponent.Instance.BeginBattle(role, actorId, id);

            // Confirms BeginBattle registered a battle for this attacker.
            LadderBattle playerBattle = self.GetBattleByPlayer(role.ActorId);
            if (playerBattle == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            DData playerTeamDb = player.GetTeamDb(TeamType.LadderTeam);
            DData enemyTeamDb = player.GetBattleEnemy(battleType);
            args.Set("team", playerTeamDb);
            // Resolved with BattleCheckKind.Battle, using the role's LadderTeam placed into args.
            var resp = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            if (!ErrType.IsSuccess(resp))
            {
                return resp;
            }

            DData resultDb = resp.QueryData("resultDb");
            DData logDb = resp.QueryData("logDb");
            // The Player's pending battle is removed before settlement, so a second start needs a
            // new LOAD_OPPONENT.
            player.RemoveBattle(battleType);

            // The outcome comes from the resolved log and is passed to After_Battle through args.
            bool isWin = logDb.QueryBoolean("iswin");
            args.SetBoolean("isWin", isWin);
            args.SetData("logDb", logDb);
            DData result = await After_Battle(self, role, args, battle, playerTeamDb, enemyTeamDb);
            result.Set("resultDb", resultDb);
            result.Set("isWin", isWin);
            role.AddThemeProg((int)ThemeTaskType.LadderA, 1);
            return result;
        }

        /// <summary>
        /// 一键通过
        /// </summary>
        public static async ETTask<DData> LADDER_JUMP_BATTLE(this LadderComponent self, Role role, DData args)
        {
            long actorId = args.QueryLong("actorId");
            // 加入战斗
            DData joinData = await self.CMD_LADDER_LOAD_OPPONENT(role, args);
            // Returns the load reply as-is on error or when it is marked expired.
            if (joinData == null || !ErrType.IsSuccess(joinData) || joinData.QueryBoolean("expired"))
            {
                return joinData;
            }
            DData data = await self.CMD_LADDER_STARTBATTLE(role, args);
            // The start reply gets the seed from the load step.
            data.Set("seed", joinData.QueryLong("seed"));
            bool isRobot = !self.IsJoin(actorId);
            if (isRobot)
            {
                // Robot opponent data is generated again here, since the load reply omitted it.
                DData enemy = SingleComponent<LadderHelper>.Instance.GenerateRobot(role.Player, actorId);
                data.SetData("opponent", enemy);
            }
            return data;
        }

        public static async ETTask<DData> CMD_LADDER_BALANCEBATTLE(this LadderComponent self, Role role, DData args)
        {
            // 检查版本
            if (!self.IsValid(DateMgr.Game.Now))
            {
                return ResponseUtil.CommonError("Arena_Season_Over");
            }

            #region 结算战斗

            // 取出客户端传过来的战斗结果，对手与战斗ID以LoadOpponent时服务端记录的为准
            bool isWin = args.QueryBoolean("isWin");

            BattleType battleType = BattleType.Ladder;
            Player player = role.Player;

            DData loadedEnemy = player.GetBattleEnemy(battleType);
            if (loadedEnemy == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            long seed = player.GetBattleSeed(battleType);
            long actorId = loadedEnemy.QueryLong("ActorId");
            // A mismatch on seed or opponent is rejected before any battle begins.
            if (args.QueryLong("seed") != seed || args.QueryLong("actorId") != actorId)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            LadderBattle battle = await LadderComponent.Instance.BeginBattle(role, actorId, seed);
            LadderBattle playerBattle = self.GetBattleByPlayer(role.ActorId);
            if (playerBattle == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // 双方使用的队伍
            DData playerTeamDb = player.GetTeamDb(TeamType.LadderTeam);
            DData enemyTeamDb = player.GetBattleEnemy(battleType);

            // Checked with BattleCheckKind.Default; the whole response becomes logDb, the battle
            // record.
            var resp = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Default);
            if (!ErrType.IsSuccess(resp))
            {
                return resp;
            }
            player.RemoveBattle(battleType);
            args.SetData("logDb", resp);

            var result = await After_Battle(self, role, args, battle, playerTeamDb, enemyTeamDb);

            // 增加主题进度
            role.AddThemeProg((int)ThemeTaskType.LadderA, 1);

            return result;

            #endregion
        }


        // 每次战斗后结算奖励与刷新战斗CD
        private static async ETTask<DData> After_Battle(this LadderComponent self, Role role, DData args, LadderBattle battle, DData playerTeam, DData enemyTeam)
        {
            /*
             * 结算输赢
             * 更新玩法次数
             * 奖励发送
             * 更新同步
             */
            Player player = role.Player;

            #region 不要改这里

            // cvr is the client's record version, passed to LoadRecords.
            bool isWin = args.QueryBoolean("isWin");
            DData logDb = args.QueryData("logDb");
            long clientVersion = args.QueryLong("cvr");

            int max = role.LadderInfo.GetMaxFreeBattleTimes();
            // Once free battles are used up, each battle consumes one item 1217 and is marked with
            // Vary 1.
            if (role.LadderInfo.BattleCount >= max)
            {
                role.CostItem(1217, 1, "竞技场", true);
                battle.Vary = 1;
            }

            // Daily and season counts go up for wins and losses alike; the season count feeds
            // LADDER_WEEKLY_BONUS.
            role.LadderInfo.BattleCount++;
            role.LadderInfo.SeasonBattleCount++;
            role.AddDailyTaskProg(7, 1);
            role.AddThemeProg((int)ThemeTaskType.LadderB, 1);
            if (isWin)
            {
                role.AddTaskRecord(1010, 1);
                role.AddWeeklyTaskProg(2005, 1);
                role.AddThemeProg((int)ThemeTaskType.LadderC, 1);
                // 增加日志 - 竞技场胜利次数
                role.AddExtraMessage(58);
            }


            // Settles the battle with logDb as its record; BalanceBattle adds the "LadderInfo"
            // result read below.
            battle = await self.FinishBattle(role, isWin, logDb);

            // Re-joins or re-matches so the role has a fresh opponent list after every battle.
            bool join = await self.Join(role);
            if (!join)
            {
                await self.Match(role);
            }

            player.AddGlobalAttrRecord(GlobalAttrRequire.LadderBattle, 1);

            // Exports the bonuses gathered on the role, including the one FinishBattle gave for a
            // win.
            DData bonus = player.Role.ExportBonus();

            BattleResult result = battle.Record.Query<BattleResult>("LadderInfo");

            // 大数据上报 - 战斗 - 竞技场
            DA.LogBattleLadder(role, true, RadixHelper.UID(battle.ID), isWin, battle.Vary, result);

            DData response = new DData();
            response.Set("result", result);
            response.Set("bonus", bonus);
            // Replies with the result, the bonuses and the role's "p1" records for the client's
            // version.
            response.Set("records", await SingleComponent<LogRecordComponent>.Instance.LoadRecords(role, "p1", clientVersion));

            #endregion

            return response;
        }
        public static ETTask<DData> CMD_LADDER_TEAM_COPY(this LadderComponent self, Role role, DData args)
        {
            // Returns success with no other effect.
            return ResponseUtil.SuccessTask();
        }

        public static async ETTask<DData> CMD_LADDER_CHALLENGE_BUY(this LadderComponent self, Role role, DData args)
        {
            int amount = args.QueryInt("Amount");
            if (amount <= 0)
            {
                return ResponseUtil.CommonError("Ladder_Challenge_NoEnough");
            }

            int max = role.GetLadderPayCount();
            // Purchases are capped per role: the bought count plus this amount may not exceed
            // GetLadderPayCount.
            if (role.LadderInfo.BuyCount + amount > max)
            {
                return ResponseUtil.CommonError("Ladder_Challenge_NoEnough");
            }
            // Cost is amount times the PayFrame enum value; diamonds are checked, then taken, and
            // the same amount of item 1217 is given.
            int diamond = amount * (int)EnumCostOutput.PayFrame;
            if (!role.CheckDiamond(diamond))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            role.LadderInfo.BuyCount += amount;
            role.UseDiamond(diamond, "兑换挑战令");
            role.GiveBonus(1217, amount, "兑换挑战令", 1);

            DData response = await ResponseUtil.SuccessTask();
            return response;
        }

        public static async ETTask<DData> LADDER_WEEKLY_BONUS(this LadderComponent self, Role role)
        {
            foreach (var c in LadderWeeklyBonusConfigCategory.Instance.Values)
            {
                // Every tier whose NeedValue the season count reaches and that is not yet claimed
                // is marked and paid, so one call can pay several tiers.
                if (role.LadderInfo.SeasonBattleCount >= c.NeedValue)
                {
                    if (!role.LadderInfo.IsWeeklyReward(c.Id))
                    {
                        role.LadderInfo.SetWeeklyReward(c.Id);
                        role.GiveBonus(c.BonusId1, c.BonusNum1, "竞技每周奖励新");
                    }
                }
            }

            DData response = await ResponseUtil.SuccessTask();
            return response;
        }

        /// <summary>
        /// 竞技场膜拜
        /// </summary>
        public static async ETTask<DData> LADDER_WORSHIP(this LadderComponent self, Role role, DData args)
        {
            var tops = args.QueryIntList("top");

            int freeCount = 0;
            // Each listed rank that is unclaimed and in yesterday's top record adds 30. Example:
            // ranks 1 and 2 both valid give 60 of item 1006.
            for (int i = 0; i < tops.Count; ++i)
            {
                int rank = tops[i];
                if (!role.LadderInfo.IsWorshipReward(rank) && GameWorldSystem.CheckYesterdayLadderRecord(GameWorld.I, rank))
                {
                    freeCount += 30;
                    role.LadderInfo.SetWorshipReward(rank);
                }
            }

            // Returns an error with an empty key when nothing was earned.
            if (freeCount <= 0)
            {
                return ResponseUtil.CommonError("");
            }
            role.GiveBonus(1006, freeCount, "竞技膜拜");

            DData response = new DData("num", freeCount);
            return response;
        }
    }
}
