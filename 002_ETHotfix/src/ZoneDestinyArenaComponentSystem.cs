/*
 * Runs a zone-wide ranked arena season from a chained timer, and answers the gateway commands that
 * list opponents, check, lock and settle battles on rank board 1020. OnTimer dispatches on
 * Timer.State to season, sub-season and per-day handlers. Those handlers stamp Profile.Version,
 * and GetRankTime feeds that version as the board's time key to every rank query and write. Robot
 * entries fill any of ranks 1–256 that no real player holds, and a winning challenge swaps the two
 * positions on the board. InBattleDict is shared by the check, info and balance commands and holds
 * start times that lock both fighters for 300 time units. Init must complete before anything else,
 * because it creates Data and InBattleDict.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDestinyArenaComponentSystem
    {
        public static async ETTask Init(this ZoneDestinyArenaComponent self)
        {
            // Data is loaded or created through GameplayDomain. InBattleDict always starts empty,
            // so battle locks never outlive a reload.
            self.Data = await GameplayDomain.Create<ZoneDestinyArena>();
            self.InBattleDict = new Dictionary<string, int>();
        }

        public static async ETTask Unload(this ZoneDestinyArenaComponent self)
        {
            // Trace, the state gates and the list command all dereference Timer, so after this
            // they rely on Ready or the GM repair recreating it.
            self.Timer?.Dispose();
            self.Timer = null;
        }

        public static void Ready(this ZoneDestinyArenaComponent self)
        {
            // The handlers in this file read Data and InBattleDict, so Init has to have finished
            // before the timer is built here.
            CreateTimer(self);
        }

        public static void Reset(this ZoneDestinyArenaComponent self)
        {
            // Both sub-season boards are dropped: one keyed by the timer start and one keyed
            // 1,209,600 (14*24*3600) later. These match the versions that OnSeasonBegin and
            // OnSeasonBegin2 write. Both keys come from Timer.StartTime, so the drops must run
            // before CreateTimer replaces the timer.
            Api.Rank.Drop(1020, self.Timer.StartTime);
            Api.Rank.Drop(1020, self.Timer.StartTime + 14 * 24 * 3600);
            // The profile is cleared only after the drops, so the version and vote data go away
            // together with the boards they referred to.
            self.Data.Profile.Clear();
            CreateTimer(self);
        }

        public static async ETTask MergeAsync(this ZoneDestinyArenaComponent self, CrossServerConfig target, IList<CrossServerConfig> sources)
        {
        }

        static async ETTask OnTimer(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            // The switch reads self.Timer.State, not the state of the timer argument. State 0
            // falls through as a no-op.
            int state = self.Timer.State;
            switch (state)
            {
                case 1:
                    self.OnBegin(timer);
                    break;
                case 4097:
                    await self.OnSeasonBegin(timer);
                    break;
                case 8193:
                    await self.OnSeasonBegin2(timer);
                    break;
                case 4:
                    self.OnSeasonBalance(timer);
                    break;
                case 7:
                    await self.OnSeasonReward(timer);
                    break;
                case 5:
                    await self.OnFinish(timer);
                    break;
                case 0:
                    break;
                default:
                    {
                        // Any unmatched state is split into a day and a step by DestinyArenaState.
                        // Only steps 2, 3 and 6 trigger a handler; every other step is ignored.
                        int day = DestinyArenaState.GetDay(state);
                        int step = DestinyArenaState.GetDayStep(state);
                        switch (step)
                        {
                            case 2:
                                await self.OnDailyStart(timer, day);
                                break;
                            case 3:
                                self.OnDailyBalance(timer, day);
                                break;
                            case 6:
                                await self.OnDailyReward(timer, day);
                                break;
                        }
                    }
                    break;
            }
            // This runs after every branch, including state 0, ignored steps and handlers that
            // returned early. Profile.State therefore always ends up as the timer's state after
            // each tick.
            self.Data.Profile.State = timer.State;
        }

        static void OnBegin(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            DestinyArenaProfile profile = self.Data.Profile;
            // The old version is saved before it is overwritten. OnSeasonBegin hands
            // PreviousSeasonVersion to OnNewSeasonBegin.
            self.PreviousSeasonVersion = profile.Version;
            profile.Version = timer.StartTime;
            profile.State = timer.State;
            self.Trace("赛季开启");
            // Clearing the locks here, and again at each sub-season begin and at finish, stops a
            // lock from one season from blocking a fighter in the next.
            self.InBattleDict.Clear();
        }

        static async ETTask OnSeasonBegin(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            DestinyArenaProfile profile = self.Data.Profile;
            // The first sub-season's board key is the timer start itself, the same key the first
            // drop in Reset uses.
            profile.Version = timer.StartTime;
            profile.State = timer.State;
            self.Trace("子赛季1初始化排行榜机器人");
            self.InBattleDict.Clear();
            // The version and locks are updated unconditionally, but the leftover reset and robot
            // fill run only when Api.Zone.IsWorking accepts the new version.
            if (Api.Zone.IsWorking(self.Data.Profile.Version))
            {
                await self.OnNewSeasonBegin(self.PreviousSeasonVersion);
                // The fill comes after Version is set, so the robots land on the board keyed by
                // the new sub-season.
                await self.FillDestinyArenaRobotRanks();
            }
        }

        static async ETTask OnSeasonBegin2(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            DestinyArenaProfile profile = self.Data.Profile;
            // The second sub-season is keyed 1,209,600 after the timer start. This is the same
            // offset Reset drops, so both boards stay under one timer.
            profile.Version = timer.StartTime + 14 * 24 * 3600;
            profile.State = timer.State;
            self.Trace("子赛季2初始化排行榜机器人");
            self.InBattleDict.Clear();
            if (Api.Zone.IsWorking(self.Data.Profile.Version))
            {
                await self.OnNewSeasonBegin(timer.StartTime);
                // The leftover cleanup and cup reset complete first. The fill then runs against
                // the board keyed by the version set above.
                await self.FillDestinyArenaRobotRanks();
            }
        }

        static async ETTask OnNewSeasonBegin(this ZoneDestinyArenaComponent self, long rankVersionToClear)
        {
            self.Trace("子赛季开始，清除遗留数据");
            // The null-conditional call makes a missing vote container harmless. CUP_TOP3 also
            // ignores snapshots whose seasonVersion does not match, so stale snapshots are
            // filtered even without this clear.
            self.Data.Profile.SeasonVoteData?.Clear();
            var cup = SingleComponent<ZoneDestinyArenaCupComponent>.Instance;
            // The shared singleton cup component is reset, so the cup and the arena enter the new
            // sub-season together.
            await cup.Reset();
        }

        static async ETTask FillDestinyArenaRobotRanks(this ZoneDestinyArenaComponent self)
        {
            // Rebuilds the current board so each of ranks 1–256 is held by a real player or by
            // exactly one robot. Pass one reads real ranks from the top records, pass two checks
            // every expected robot guid directly, and pass three inserts robots into the free
            // slots. Example: if real players hold ranks 1 and 3, and the robot for rank 2 is
            // stored with score 2, then ranks 4–256 receive inserts.
            long rankDate = self.GetRankTime();
            // The rank is taken from each record's Score, not from its position in the returned
            // array.
            var records = await Api.Rank.QueryRecordsAsync(1020, 1, 256, rankDate);
            HashSet<int> realRanks = new HashSet<int>();
            HashSet<int> robotRanks = new HashSet<int>();
            HashSet<string> deletes = new HashSet<string>();
            Dictionary<string, int> inserts = new Dictionary<string, int>();
            // A lone legacy entry under the literal guid "robot" is removed even when it is not
            // among the top records returned.
            var oldSimpleRobot = await Api.Rank.QueryAsync(1020, "robot", rankDate, false);
            if (oldSimpleRobot != null)
            {
                deletes.Add("robot");
            }
            if (records != null)
            {
                foreach (var record in records)
                {
                    if (record == null || string.IsNullOrEmpty(record.Guid))
                    {
                        continue;
                    }
                    if (self.IsDestinyArenaRankRobotGuid(record.Guid))
                    {
                        // Robot entries never count as occupied ranks in this pass. Legacy "robot"
                        // entries, and numbered robots whose guid the config cannot map to a rank
                        // or maps above 256, are queued for deletion. Valid robots are judged in
                        // the second pass.
                        if (string.Equals(record.Guid, "robot", System.StringComparison.Ordinal))
                        {
                            deletes.Add(record.Guid);
                        }
                        else if (!DestinyArenaConfig.TryGetDestinyArenaRobotRank(record.Guid, out int robotRank) || robotRank > 256)
                        {
                            deletes.Add(record.Guid);
                        }
                        continue;
                    }
                    // A real player counts only with a score of 1 to 256. Two players with the
                    // same score collapse into one entry in the set.
                    if (self.TryGetDestinyArenaRecordRank(record, out int rank))
                    {
                        realRanks.Add(rank);
                    }
                }
            }
            // Each expected robot guid is looked up on its own, so robots that the top-256 record
            // query missed are still found and checked.
            for (int rank = 1; rank <= 256; rank++)
            {
                string robotGuid = self.BuildDestinyArenaRobotGuid(rank);
                var stored = await Api.Rank.QueryAsync(1020, robotGuid, rankDate, false);
                if (stored == null || string.IsNullOrEmpty(stored.Guid))
                {
                    continue;
                }
                if (!self.TryGetDestinyArenaRecordRank(stored, out int storedRank))
                {
                    deletes.Add(robotGuid);
                    continue;
                }
                string expectedRobotGuid = self.BuildDestinyArenaRobotGuid(storedRank);
                // A robot survives only if three things hold: its stored score maps back to its
                // own guid, no real player holds that rank, and no earlier robot already claimed
                // it. Example: the rank-5 robot stored with score 7 expects the rank-7 guid, so it
                // is deleted, and rank 5 is then re-inserted if it is free.
                if (!string.Equals(robotGuid, expectedRobotGuid, System.StringComparison.Ordinal)
                    || realRanks.Contains(storedRank)
                    || robotRanks.Contains(storedRank))
                {
                    deletes.Add(robotGuid);
                    continue;
                }
                robotRanks.Add(storedRank);
            }
            for (int rank = 1; rank <= 256; rank++)
            {
                // Every rank still free gets its robot guid with the rank itself as score. The
                // dictionary keeps one insert per guid.
                if (!realRanks.Contains(rank) && !robotRanks.Contains(rank))
                {
                    inserts[self.BuildDestinyArenaRobotGuid(rank)] = rank;
                }
            }
            // Deletes run before the insert. A misplaced robot's guid can appear in both sets, and
            // reversing the order would delete the corrected entry.
            foreach (string guid in deletes)
            {
                await Api.Rank.DeleteAsync(1020, guid, rankDate);
            }
            // The bulk insert is skipped when no slot is free.
            if (inserts.Count > 0)
            {
                await Api.Rank.TryInsertAsync(1020, inserts, rankDate);
            }
        }

        static void OnDailyBalance(this ZoneDestinyArenaComponent self, ChainTimer timer, int day)
        {
            // This handler only logs. Blocking challenges during settlement is done by CanBattle,
            // which reads the timer state.
            self.Trace($"第{day}天进入结算");
        }

        static async ETTask OnDailyReward(this ZoneDestinyArenaComponent self, ChainTimer timer, int day)
        {
            if (Api.Zone.IsWorking(self.Data.Profile.Version))
            {
                self.Trace($"第{day}天发放每日奖励");
                var rankComponent = SingleComponent<ZoneRankComponent>.Instance;
                // The current board is balanced up to this node's time. The filter drops every
                // robot entry, including the legacy "robot" guid, so only real players are passed
                // through.
                await rankComponent.BalanceRankAsync(1020, 0, self.GetRankTime(), timer.GetNodeTime(), 
                    r => !self.IsDestinyArenaRankRobotGuid(r.Guid),
                    1);
            }
        }

        static async ETTask OnDailyStart(this ZoneDestinyArenaComponent self, ChainTimer timer, int day)
        {
            // Cups are created only on days the config allows.
            if (!DestinyArenaConfig.CanCreateCup(day))
            {
                return;
            }

            long openTime = timer.GetNodeTime();
            // The cup window is four days, 345,600 after the node time. If that end is already
            // past the game clock, the cup is skipped; this happens when the node time is more
            // than four days ago.
            long endTime = openTime + 4 * 24 * 3600;
            if (endTime <= DateMgr.Game.Now)
            {
                self.Trace($"第{day}天创建Cup跳过，预定结束时间 {DateMgr.Game.GetTimeDesc(endTime, "yyyyMMddHHmmss")} 已经过了当前时间");
                return;
            }

            self.Trace($"第{day}天创建Cup: {DateMgr.Game.GetTimeDesc(openTime, "yyyyMMddHHmmss")}");
            ZoneDestinyArenaCupComponent cup = SingleComponent<ZoneDestinyArenaCupComponent>.Instance;
            cup.TryCreateByDestinyArena(openTime);
        }


        static void OnSeasonBalance(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            self.Trace("进入赛季结算");
        }

        static async ETTask OnSeasonReward(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            // Nothing is paid out unless the zone is working for the current version.
            if (Api.Zone.IsWorking(self.Data.Profile.Version))
            {
                self.Trace("发放赛季奖励");
                var rankComponent = SingleComponent<ZoneRankComponent>.Instance;
                // The same board is balanced twice with identical arguments except the last one,
                // first with 1 and then with 0, and both passes exclude robots.
                await rankComponent.BalanceRankAsync(1020, 0, self.GetRankTime(), timer.GetNodeTime(), 
                    r => !self.IsDestinyArenaRankRobotGuid(r.Guid),
                    1);
                await rankComponent.BalanceRankAsync(1020, 0, self.GetRankTime(), timer.GetNodeTime(), 
                    r => !self.IsDestinyArenaRankRobotGuid(r.Guid),
                    0);
            }
        }

        static async ETTask OnFinish(this ZoneDestinyArenaComponent self, ChainTimer timer)
        {
            self.Trace("赛季结束");
            // Only the locks are cleared. Version and board stay as they were, so rank and list
            // commands keep reading the finished season's board.
            self.InBattleDict.Clear();
        }

        static void Trace(this ZoneDestinyArenaComponent self, string message)
        {
            // The log prefix uses the timer's start description, so every handler that logs needs
            // a live Timer.
            Log.Event($"[{nameof(ZoneDestinyArena)}({self.Timer.StartTimeDesc})] {message}");
        }

        /// <summary>
        /// 获取铁域信息
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_BATTLE_LIST(this ZoneDestinyArenaComponent self, DData args)
        {
            string guid = args.QueryString("guid", null);
            // An unranked caller, or a null guid, comes back as rank 257, one past the last board
            // slot.
            int myRank = await self.QueryDestinyArenaRank(guid);

            DData result = new DData();
            result.SetInt("myRank", myRank);
            result.SetLong("version", self.GetRankTime());
            result.SetInt("state", self.Timer.State);

            List<int> ranks = new List<int>();
            // Candidates are up to 15 ranks directly above the caller, with the rank clamped to
            // 257. Examples: rank 20 gives 19 down to 5; rank 257 gives 256 down to 242; rank 3
            // gives 2 and 1, then tops up with 4 and 5; rank 1 gives 2 through 5.
            int rank = System.Math.Min(myRank, 257);
            for (int i = rank - 1; i >= rank - 15 && i > 0; i--)
            {
                ranks.Add(i);
            }
            if (ranks.Count < 4)
            {
                for (int i = rank + 1; i <= 256; i++)
                {
                    ranks.Add(i);
                    if (ranks.Count >= 4)
                    {
                        break;
                    }
                }
            }
            // At most four candidates are requested from RandomX.I.SelectItems. A null selection
            // returns the result without a list.
            int needCount = System.Math.Min(ranks.Count, 4);
            List<int> selectList = RandomX.I.SelectItems(ranks, needCount);
            if (selectList == null)
            {
                return result;
            }

            DData listData = new DData();
            for (int index = 0; index < selectList.Count; index++)
            {
                int enemyRank = selectList[index];
                // The slot is looked up by board position. An empty slot gets robot placeholder
                // data keyed by that rank.
                IRankEntry rankEntry = await self.QueryDestinyArenaRankEntry(enemyRank);
                if (rankEntry == null)
                {
                    listData.Set(enemyRank.ToString(), self.BuildDestinyArenaRobotBasicData(enemyRank));
                    continue;
                }
                DData data = self.BuildDestinyArenaRankData(rankEntry, enemyRank);
                string enemyGuid = data.QueryString("enemy", null);
                // Team powers are fetched only for real players. Robot entries leave the pv fields
                // out.
                if (!string.IsNullOrEmpty(enemyGuid) && !self.IsDestinyArenaRobotGuid(enemyGuid))
                {
                    long team1 = await Api.Player.GetTeamPowerAsync(enemyGuid, TeamType.Team1);
                    long team2 = await Api.Player.GetTeamPowerAsync(enemyGuid, TeamType.Team2);
                    long team3 = await Api.Player.GetTeamPowerAsync(enemyGuid, TeamType.Team3);
                    data.Set("pv1", team1);
                    data.Set("pv2", team2);
                    data.Set("pv3", team3);
                }
                listData.Set(enemyRank.ToString(), data);
            }

            result.Set("list", listData);
            return result;
        }

        /// <summary>
        /// 普通排行榜，前256名
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_RANK(this ZoneDestinyArenaComponent self, DData args)
        {
            string guid = args.QueryString("guid", null);

            var result = new DData(2);
            // The list keeps robot entries exactly as the board returns them. Only null records
            // are skipped.
            var records = await Api.Rank.QueryMembersAsync(1020, 1, 256, self.GetRankTime());

            var list = new List<RankMember>(records?.Length ?? 0);
            RankMember mine = null;
            if (records != null)
            {
                foreach (var r in records)
                {
                    if (r != null)
                    {
                        list.Add(r);
                        if (r.Guid == guid)
                        {
                            mine = r;
                        }
                    }
                }
            }
            // If the caller is not in the top 256, they are queried on their own. A robot guid
            // found that way is rejected, and the result falls back to a stub holding only the
            // guid.
            if (mine == null && !string.IsNullOrEmpty(guid))
            {
                var me = await Api.Rank.QueryAsync(1020, guid, self.GetRankTime(), true);
                if (me is RankMember member && !self.IsDestinyArenaRankRobotGuid(member.Guid))
                {
                    mine = member;
                }
            }

            result.Set("mine", mine ?? new RankMember { Guid = guid });
            result.Set("list", list.ToArray());
            return result;
        }

        /// <summary>
        /// 联赛结算，只有前4名才可以有队伍数据
        /// 
        /// 取队伍要强制，这样查询比较省事（当只用玩家编号来找队伍）
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_BALANCE_TOP(this ZoneDestinyArenaComponent self, DData args)
        {
            string guid = args.QueryString("guid", null);

            var result = new DData(2);
            var records = await Api.Rank.QueryMembersAsync(1020, 1, 256, self.GetRankTime());

            var list = new List<RankMember>();
            RankMember mine = null;
            if (records != null)
            {
                foreach (var r in records)
                {
                    // Robots and the legacy "robot" entry are skipped here, so the list holds the
                    // first four real players in the order the board returned them.
                    if (r == null || self.IsDestinyArenaRankRobotGuid(r.Guid))
                    {
                        continue;
                    }

                    list.Add(r);
                    if (r.Guid == guid)
                    {
                        mine = r;
                    }

                    // The scan stops at four real players. A caller ranked below them is found by
                    // the separate query that follows.
                    if (list.Count >= 4)
                    {
                        break;
                    }
                }
            }
            if (mine == null && !string.IsNullOrEmpty(guid))
            {
                var me = await Api.Rank.QueryAsync(1020, guid, self.GetRankTime(), true);
                if (me is RankMember member && !self.IsDestinyArenaRankRobotGuid(member.Guid))
                {
                    mine = member;
                }
            }

            DData teams = new DData();
            foreach (var member in list)
            {
                // Three team powers are fetched for each listed player and stored under that
                // player's guid in teams. The caller's own row gets no team data unless they are
                // among the four.
                long pv1 = await Api.Player.GetTeamPowerAsync(member.Guid, TeamType.Team1);
                long pv2 = await Api.Player.GetTeamPowerAsync(member.Guid, TeamType.Team2);
                long pv3 = await Api.Player.GetTeamPowerAsync(member.Guid, TeamType.Team3);
                teams.Set(member.Guid, new DData("pv1", pv1, "pv2", pv2, "pv3", pv3));
            }

            result.Set("mine", mine ?? new RankMember { Guid = guid });
            result.Set("list", list.ToArray());
            result.Set("teams", teams);
            return result;
        }

        static DData BuildDestinyArenaRankData(this ZoneDestinyArenaComponent self, IRankEntry rank, int enemyRank)
        {
            // Robot entries get the same placeholder data as an empty slot. Real entries carry the
            // raw rank object plus fields chosen by its concrete type: a RankMember gives the
            // profile fields, and a RankRecord gives only guid and score (as power).
            if (self.IsDestinyArenaRobotGuid(rank?.Guid))
            {
                return self.BuildDestinyArenaRobotBasicData(enemyRank);
            }

            // The seed depends only on the slot rank, so repeated fights against the same slot
            // share a seed.
            DData data = new DData("rank", rank, "enemyRank", enemyRank, "isRobot", false, "seed", self.BuildDestinyArenaBattleSeed(enemyRank));
            if (rank is RankMember member)
            {
                data.Set("enemy", member.Guid);
                data.Set("name", member.Name);
                data.Set("dist", member.Dist);
                data.Set("power", member.Power);
                data.Set("icon", member.Icon);
                data.Set("frame", (int)member.Frame);
                data.Set("title", (int)member.Title);
            }
            else if (rank is RankRecord record)
            {
                data.Set("enemy", record.Guid);
                data.Set("power", record.Score);
            }
            return data;
        }

        static DData BuildDestinyArenaRobotBasicData(this ZoneDestinyArenaComponent self, int enemyRank)
        {
            // The robot guid is derived from the rank, and dist falls back to 0 when no main dist
            // config is set. The remaining display values are fixed.
            return new DData
            (
                "isRobot", true,
                "rank", enemyRank,
                "enemyRank", enemyRank,
                "enemy", self.BuildDestinyArenaRobotGuid(enemyRank),
                "dist", App.Config.CrossServer.MainDistConfig?.DistId ?? 0,
                "icon", 30037,
                "frame", 0,
                "title", 0,
                "seed", self.BuildDestinyArenaBattleSeed(enemyRank)
            );
        }

        static DData BuildDestinyArenaRobotData(this ZoneDestinyArenaComponent self, int enemyRank)
        {
            // The same models list is passed by reference, in order, to all three team generations
            // for this rank.
            List<int> models = new List<int>();
            DData p1 = DestinyArenaConfig.GetRandomRobot(enemyRank, 128, ref models);
            DData p2 = DestinyArenaConfig.GetRandomRobot(enemyRank, 129, ref models);
            DData p3 = DestinyArenaConfig.GetRandomRobot(enemyRank, 130, ref models);

            DData data = self.BuildDestinyArenaRobotBasicData(enemyRank);
            data.Set("p1", p1);
            data.Set("p2", p2);
            data.Set("p3", p3);
            return data;
        }

        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_BATTLE_INFO(this ZoneDestinyArenaComponent self, DData args)
        {
            string guid = args.QueryString("guid", null);
            string enemyGuid = args.QueryString("enemy", null);
            int myOldRank = args.QueryInt("myRank");
            int enemyOldRank = args.QueryInt("enemyRank");
            bool isSuppress = args.QueryBoolean("suppress");
            // This is the same gate as BATTLE_CHECK: season state, then suppress rules or
            // challenge rules. Unlike BATTLE_CHECK, this command only reads the locks and never
            // sets them.
            if (!self.CanBattle(isSuppress) || (isSuppress && !self.CanSuppress(myOldRank, enemyOldRank)) || (!isSuppress && !self.CanChallenge(myOldRank, enemyOldRank)))
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            string enemyLockKey = self.BuildBattleLockKey(enemyGuid, enemyOldRank);
            // A lock counts only while start + 300 is later than the game clock. Older entries are
            // ignored even though they stay in the dictionary.
            if (self.InBattleDict.TryGetValue(enemyLockKey, out int enemyStart) && enemyStart + 300 > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("DestinyArena_Enemy_In_Battle");
            }
            if (self.InBattleDict.TryGetValue(guid, out int myStart) && myStart + 300 > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("DestinyArena_My_In_Battle");
            }
            int myRank = await self.QueryDestinyArenaRank(guid);
            // Both ranks must still match what the client sent. Any board change since the list
            // was built rejects the fight.
            if (myRank != myOldRank)
            {
                return ResponseUtil.CommonError("DestinyArena_Rank_Change");
            }
            bool checked1 = await self.ValidateDestinyArenaEnemyRank(enemyGuid, enemyOldRank);
            if (!checked1)
            {
                return ResponseUtil.CommonError("DestinyArena_Rank_Change");
            }

            DData result = new DData();
            // A robot opponent returns freshly generated teams. The display and team lookups below
            // are for real players only.
            if (self.IsDestinyArenaRobotGuid(enemyGuid))
            {
                result = self.BuildDestinyArenaRobotData(enemyOldRank);
                return result;
            }

            var rank = await self.QueryDestinyArenaRankEntry(enemyOldRank);
            if (rank != null)
            {
                // The display fields are copied only when the slot still has an entry. The three
                // teams are fetched from the guid either way.
                self.FillDestinyArenaDisplayData(result, self.BuildDestinyArenaRankData(rank, enemyOldRank));
            }
            var team1 = await Api.Player.GetTeamAsync(enemyGuid, TeamType.Team1);
            var team2 = await Api.Player.GetTeamAsync(enemyGuid, TeamType.Team2);
            var team3 = await Api.Player.GetTeamAsync(enemyGuid, TeamType.Team3);

            result.Set("p1", team1);
            result.Set("p2", team2);
            result.Set("p3", team3);

            return result;
        }

        /// <summary>
        /// 获取机器人对手信息
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_GET_PLAYER_INFO(this ZoneDestinyArenaComponent self, DData args)
        {
            string enemyGuid = args.QueryString("enemy", null);
            // This accepts only guids the config can map to a robot rank. A real player guid
            // yields Data_Error.
            if (!DestinyArenaConfig.TryGetDestinyArenaRobotRank(enemyGuid, out int enemyOldRank))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return self.BuildDestinyArenaRobotData(enemyOldRank);
        }

        static void FillDestinyArenaDisplayData(this ZoneDestinyArenaComponent self, DData target, DData source)
        {
            // Only a fixed set of keys is copied, each with a default. Neither builder in this
            // file sets model, so it arrives here as 0.
            if (target == null || source == null)
            {
                return;
            }
            target.Set("rank", source.Query("rank"));
            target.Set("enemyRank", source.QueryInt("enemyRank", 0));
            target.Set("isRobot", source.QueryBoolean("isRobot", false));
            target.Set("enemy", source.QueryString("enemy", null));
            target.Set("name", source.QueryString("name", null));
            target.Set("dist", source.QueryInt("dist", 0));
            target.Set("power", source.QueryLong("power", 0));
            target.Set("icon", source.QueryInt("icon", 0));
            target.Set("frame", source.QueryInt("frame", 0));
            target.Set("title", source.QueryInt("title", 0));
            target.Set("model", source.QueryInt("model", 0));
            target.Set("seed", source.QueryLong("seed", 0));
        }

        static long BuildDestinyArenaBattleSeed(this ZoneDestinyArenaComponent self, int rank)
        {
            // The board id goes in the upper 32 bits and the rank in the lower 32. Example: rank 5
            // gives 1020·2^32 + 5 = 4,380,866,641,925.
            return (1020L << 32) | (uint)rank;
        }

        /// <summary>
        /// 检查是否允许挑战
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_BATTLE_CHECK(this ZoneDestinyArenaComponent self, DData args)
        {
            string guid = args.QueryString("guid", null);
            string enemyGuid = args.QueryString("enemy", null);
            int myOldRank = args.QueryInt("myRank");
            int enemyOldRank = args.QueryInt("enemyRank");
            bool isSuppress = args.QueryBoolean("suppress");
            // This is the same validation as BATTLE_INFO, but it runs right before the locks are
            // taken.
            if (!self.CanBattle(isSuppress) || (isSuppress && !self.CanSuppress(myOldRank, enemyOldRank)) || (!isSuppress && !self.CanChallenge(myOldRank, enemyOldRank)))
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            string enemyLockKey = self.BuildBattleLockKey(enemyGuid, enemyOldRank);
            if (self.InBattleDict.TryGetValue(enemyLockKey, out int enemyStart) && enemyStart + 300 > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("DestinyArena_Enemy_In_Battle");
            }
            if (self.InBattleDict.TryGetValue(guid, out int myStart) && myStart + 300 > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("DestinyArena_My_In_Battle");
            }
            int myRank = await self.QueryDestinyArenaRank(guid);
            if (myRank != myOldRank)
            {
                return ResponseUtil.CommonError("DestinyArena_Rank_Change");
            }
            bool checked1 = await self.ValidateDestinyArenaEnemyRank(enemyGuid, enemyOldRank);
            if (!checked1)
            {
                return ResponseUtil.CommonError("DestinyArena_Rank_Change");
            }
            // Both locks are stamped only after every check passes. The opponent's key comes from
            // BuildBattleLockKey, so an empty enemy guid locks the slot's robot guid instead.
            self.InBattleDict[guid] = DateMgr.Game.Now;
            self.InBattleDict[enemyLockKey] = DateMgr.Game.Now;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 结算
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE(this ZoneDestinyArenaComponent self, DData args)
        {
            string guid = args.QueryString("guid", null);
            string enemyGuid = args.QueryString("enemy", null);
            int myOldRank = args.QueryInt("myRank");
            int enemyOldRank = args.QueryInt("enemyRank");
            DData log = args.QueryData("log");
            bool isWin = args.QueryBoolean("win");
            bool isSuppress = args.QueryBoolean("suppress");
            string enemyLockKey = self.BuildBattleLockKey(enemyGuid, enemyOldRank);
            // Only a non-suppress win changes the board. Losses and suppress fights only release
            // the locks.
            if (isWin && !isSuppress)
            {
                long rankDate = self.GetRankTime();
                if (self.IsDestinyArenaRobotGuid(enemyGuid))
                {
                    // Beating a robot removes it, and the winner takes its rank as score. If the
                    // winner held a board slot (≤256), a robot refills that vacated slot so the
                    // rank never stays empty.
                    await Api.Rank.DeleteAsync(1020, enemyGuid, rankDate);
                    await Api.Rank.TryInsertAsync(1020, guid, enemyOldRank, rankDate);
                    if (myOldRank <= 256)
                    {
                        await Api.Rank.TryInsertAsync(1020, self.BuildDestinyArenaRobotGuid(myOldRank), myOldRank, rankDate);
                    }
                }
                else
                {
                    // Beating a player swaps the two. Example: rank 20 beats rank 12, so the
                    // winner gets 12 and the loser 20. When the loser held 256 (only reachable by
                    // an unranked 257 challenger), the loser is removed instead.
                    await Api.Rank.TryInsertAsync(1020, guid, enemyOldRank, rankDate);
                    if (enemyOldRank >= 256)
                    {
                        await Api.Rank.DeleteAsync(1020, enemyGuid, rankDate);
                    }
                    else
                    {
                        await Api.Rank.TryInsertAsync(1020, enemyGuid, myOldRank, rankDate);
                    }
                    // Only a real defender is notified of the result, with the current game time.
                    Api.Player.Push(enemyGuid, "DestinyArenaDefendResult", new DData("time", DateMgr.Game.Now));
                }
            }
            // Locks are released on every outcome, including cancel, so a finished or abandoned
            // fight never blocks for the full 300.
            self.InBattleDict.Remove(enemyLockKey);
            self.InBattleDict.Remove(guid);
            // Cancel still applies any win above. It only skips the result payload.
            if (args.QueryBoolean("cancel"))
            {
                return ResponseUtil.Success;
            }
            DData data = new DData(7);
            // The reported rank is the captured one after a swap, or otherwise the rank the client
            // sent.
            data.Set("rank", isWin && !isSuppress ? enemyOldRank : myOldRank);
            data.Set("log", log);
            data.Set("suppress", isSuppress);
            return data;
        }

        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_SWEEP(this ZoneDestinyArenaComponent self, DData args)
        {
            if (!self.CanSweep())
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            int rank = await self.QueryDestinyArenaRank(args.QueryString("guid", null));
            return new DData("rank", rank);
        }

        static bool CanSweep(this ZoneDestinyArenaComponent self)
        {
            int state = self.Timer.State;
            // Sweeping is blocked in states 0, 4, 5 and 7. Daily settlement does not block it.
            return state != 0 && state != 5 && state != 4 && state != 7;
        }

        static bool CanBattle(this ZoneDestinyArenaComponent self, bool isSuppress)
        {
            int state = self.Timer.State;
            if (state == 0 || state == 5 || state == 4 || state == 7)
            {
                return false;
            }
            // States 0, 4, 5 and 7 block every fight. Daily settlement blocks only challenges;
            // suppress fights still pass.
            return isSuppress || !DestinyArenaState.IsDailySettlement(state);
        }

        static bool CanSuppress(this ZoneDestinyArenaComponent self, int myRank, int enemyRank)
        {
            // A suppress fight targets a lower-placed board rank. Example: rank 10 may suppress
            // ranks 11 to 256. An unranked 257 never qualifies, since no enemy rank exceeds it
            // within 256.
            return myRank > 0 && enemyRank > myRank && enemyRank <= 256;
        }

        static bool CanChallenge(this ZoneDestinyArenaComponent self, int myRank, int enemyRank)
        {
            // The caller's rank is clamped to 257 and the target must sit 1 to 15 places above.
            // Example: rank 20 may challenge 5 to 19, and 257 may challenge 242 to 256, which
            // matches the candidates BATTLE_LIST offers.
            myRank = System.Math.Min(myRank, 257);
            return myRank > 0 && enemyRank > 0 && enemyRank < myRank && myRank - enemyRank <= 15;
        }

        static string BuildBattleLockKey(this ZoneDestinyArenaComponent self, string guid, int rank)
        {
            // A missing guid is locked under the slot's robot guid, so an empty slot is still
            // locked per rank.
            if (string.IsNullOrEmpty(guid))
            {
                return self.BuildDestinyArenaRobotGuid(rank);
            }

            return guid;
        }

        static bool TryGetDestinyArenaRecordRank(this ZoneDestinyArenaComponent self, IRankEntry record, out int rank)
        {
            rank = 0;
            // Only scores from 1 to 256 are read as ranks. Anything else, or a null record, yields
            // false with rank 0.
            if (record == null || record.Score < 1 || record.Score > 256)
            {
                return false;
            }
            rank = (int)record.Score;
            return true;
        }

        static bool IsDestinyArenaRankRobotGuid(this ZoneDestinyArenaComponent self, string guid)
        {
            // This widens the config's robot check to include the legacy literal "robot" guid.
            return self.IsDestinyArenaRobotGuid(guid) || string.Equals(guid, "robot", System.StringComparison.Ordinal);
        }

        static long GetRankTime(this ZoneDestinyArenaComponent self)
        {
            // The board time key is the profile version written by the season handlers. A reset or
            // sub-season change therefore moves every command to a different board.
            return self.Data.Profile.Version;
        }

        static async ETTask<IRankEntry> QueryDestinyArenaRankEntry(this ZoneDestinyArenaComponent self, int rank)
        {
            // The board is queried by position, not by guid.
            return await Api.Rank.QueryAsync(1020, rank, self.GetRankTime(), true);
        }

        static async ETTask<int> QueryDestinyArenaRank(this ZoneDestinyArenaComponent self, string guid)
        {
            int rank = await Api.Rank.QueryIndexAsync(1020, guid, self.GetRankTime());
            // Missing or non-positive indexes are mapped to 257, so unranked players compare as
            // just below the last slot.
            return rank <= 0 ? 257 : rank;
        }

        static async ETTask<bool> ValidateDestinyArenaEnemyRank(this ZoneDestinyArenaComponent self, string enemyGuid, int enemyOldRank)
        {
            // A robot is validated by checking that its slot still holds its guid. A real player
            // is validated by re-querying their index.
            if (self.IsDestinyArenaRobotGuid(enemyGuid))
            {
                var entry = await Api.Rank.QueryAsync(1020, enemyOldRank, self.GetRankTime(), false);
                return entry != null && entry.Guid == enemyGuid;
            }
            int enemyRank = await self.QueryDestinyArenaRank(enemyGuid);
            return enemyRank == enemyOldRank;
        }

        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_TOP3(this ZoneDestinyArenaComponent self, DData args)
        {
            // 当前赛季快照是冠军/亚军/季军的唯一数据源。
            long seasonVersion = self.Data.Profile.Version;
            // Days are scanned from 3 down to 1, and the first snapshot with a matching
            // seasonVersion plus both top3 and members is used. Each top3 value is a key into
            // members; results go under DData.KEY(1–3), and non-positive or missing entries are
            // skipped. DData.Empty is returned when no day qualifies.
            for (int day = 3; day >= 1; day--)
            {
                DData stored = self.Data.Profile.GetSeasonVote(day);
                if (stored == null || stored.QueryLong("seasonVersion", 0) != seasonVersion)
                {
                    continue;
                }

                int[] ranks = stored.QueryIntArray("top3", false);
                DData members = stored.QueryData("members");
                if (ranks == null || ranks.Length == 0 || members == null)
                {
                    continue;
                }

                DData data = new DData();
                for (int i = 0; i < ranks.Length && i < 3; i++)
                {
                    int habitatRank = ranks[i];
                    if (habitatRank <= 0)
                    {
                        continue;
                    }

                    DData member = members.QueryData(habitatRank.ToString());
                    if (member != null)
                    {
                        data.Set(DData.KEY(i + 1), member);
                    }
                }
                return data;
            }

            return DData.Empty;
        }

        /// <summary>
        /// 赛季投票，返回第1、2、3日已存储的数据
        /// 客户端遍历顺序渲染，未创建的日期不插入
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_SEASON_VOTE_LIST(this ZoneDestinyArenaComponent self, DData args)
        {
            // 读取当前赛季各日 Cup 结束时写下的快照块；客户端只渲染无状态列表顺序。
            var dataList = new List<DData>(3);
            // Unlike CUP_TOP3, this does not filter by seasonVersion. Each stored day is returned,
            // alongside the current version for comparison.
            for (int day = 1; day <= 3; day++)
            {
                DData data = self.Data.Profile.GetSeasonVote(day);
                if (data != null)
                {
                    dataList.Add(data);
                }
            }
            DData members = new DData();
            var cup = SingleComponent<ZoneDestinyArenaCupComponent>.Instance;
            if (cup != null)
            {
                // 新赛季 Cup 创建后立即作为详情页兜底数据，直至被新排序后的快照覆盖。
                foreach (ZoneDestinyArenaCupMember member in cup.Data.Members.Values)
                {
                    // Live cup members with a guid are mapped by number to guid. Members without a
                    // guid are left out.
                    if (!string.IsNullOrEmpty(member.Guid))
                    {
                        members.Set(member.No.ToString(), member.Guid);
                    }
                }
            }
            return new DData
            (
                "datas", dataList.ToArray(),
                "currentMembers", members,
                "currentSeasonVersion", self.Data.Profile.Version
            );
        }

        /// <summary>
        /// 构造机器人 Guid
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        static string BuildDestinyArenaRobotGuid(this ZoneDestinyArenaComponent self, int rank)
        {
            // This is a thin wrapper over the config, so guid construction and the robot check in
            // IsDestinyArenaRobotGuid stay in step.
            return DestinyArenaConfig.BuildDestinyArenaRobotGuid(rank);
        }

        /// <summary>
        /// 是否机器人Guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        static bool IsDestinyArenaRobotGuid(this ZoneDestinyArenaComponent self, string guid)
        {
            return DestinyArenaConfig.IsDestinyArenaRobotGuid(guid);
        }

        /// <summary>
        /// 修复铁域时间
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static async ETTask<string> GMDestinyArenaTimerRepair(this ZoneDestinyArenaComponent self)
        {
            // Rebuilds the timer and reports the new start time together with both states. The two
            // can differ, because Profile.State is written only when OnTimer runs.
            self.CreateTimer();
            return $"铁域时间已修复，版本号{self.Timer?.StartTime}，state{self.Data.Profile.State}/{self.Timer?.State}";
        }
    }
}
