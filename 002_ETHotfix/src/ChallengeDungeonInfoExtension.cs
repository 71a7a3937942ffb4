/*
 * Runs a chapter-and-level challenge dungeon on the server: client commands check and change the
 * progress kept on ChallengeDungeonInfo (Chapter, Level, IsMulti, ChallengeTimes, the p5–p7 daily
 * fields and the first-clear reward flags), and GetLevelState turns that progress into a Lock,
 * Single, Multi, Repeat or Complete state for any chapter and level. The handlers must run in
 * order: MATCH stores a match round in player.Other, START reads the chosen candidate and writes
 * it into the battle fills, and BALANCE checks those fills before it awards rewards and moves
 * progress forward. Winning a Multi level with a real player's team queues a thanks entry in the
 * winner's outbox. The outbox is saved to Redis and pushed to the helper, whose inbox records it
 * and sends back an ack that removes the entry from the outbox.
 */
namespace ETHotfix
{
	using ETModel;
	using MongoDB.Bson;
	using System.Collections.Generic;
	using System;
	using System.Linq;

    public static class ChallengeDungeonInfoExtension
    {
        /// <summary>
        /// Key in player.Other that holds the current match round (matchId, chapter, level, expiry,
        /// self power and candidates) between MATCH and START.
        /// </summary>
        private const string MatchCacheKey = "ChallengeDungeonMatch";
        /// <summary>
        /// Seconds a match round stays valid; MatchCandidates adds it to the current game time to
        /// set "expires", and GetSelectedMatch rejects a round after that time.
        /// </summary>
        private const int MatchLifetimeSeconds = 600;
        /// <summary>
        /// Data key on ChallengeDungeonInfo for thanks entries the player has sent but the helper
        /// has not yet acknowledged.
        /// </summary>
        private const string ThanksOutboxKey = "assistThanksOutbox";
        /// <summary>
        /// Data key on ChallengeDungeonInfo for thanks entries this role has received, keyed by the
        /// sender's entry key.
        /// </summary>
        private const string ThanksInboxKey = "assistThanksInbox";
        /// <summary>
        /// Layers per level used only by GetTotalSingleLevel when it numbers single-mode progress.
        /// </summary>
        public const int MaxSingleLayer = 3;
        /// <summary>
        /// Levels per chapter: GetLevelState locks any level above it, and BALANCE moves to level 1
        /// of the next chapter once Level passes it.
        /// </summary>
        public const int MaxLevel = 4;

        /// <summary>
        /// Throws unless there are exactly three non-negative weights summing to 100 and two
        /// thresholds with the lower one not above the upper one; GetMatchKind and the power bounds
        /// in MatchCandidates index these arrays without further checks. The sum is taken as long
        /// so that large weights cannot overflow int.
        /// </summary>
        private static void ValidateMatchConfig()
        {
            var weights = CommonConfig.ChallengeDungeonMatchWeights;
            var thresholds = CommonConfig.ChallengeDungeonMatchNormalPowerPercent;
            if (weights == null || weights.Length != 3 || weights[0] < 0 || weights[1] < 0 || weights[2] < 0 || (long)weights[0] + weights[1] + weights[2] != 100 || thresholds == null || thresholds.Length != 2 || thresholds[0] < 0 || thresholds[1] < thresholds[0])
                throw new InvalidOperationException("魔像禁狱匹配配置无效");
        }

        /// <summary>
        /// Returns power × percent / 100, computed in decimal, rounded up or down and capped at
        /// long.MaxValue; a negative power counts as 0. Example: power 1001, percent 80 gives
        /// 800.8, which is 801 when rounding up and 800 when rounding down.
        /// </summary>
        private static long MatchPowerBoundary(long power, int percent, bool roundUp)
        {
            var product = Math.Max(0L, power) * (decimal)percent / 100m;
            if (product >= long.MaxValue)
                return long.MaxValue;
            return (long)(roundUp ? decimal.Ceiling(product) : decimal.Floor(product));
        }

        /// <summary>
        /// Checks a candidate's power against the player's power with decimal math so large values
        /// cannot overflow. Kind 0 needs a power strictly above the player's, kind 1 strictly above
        /// 150%, and any other kind a power within the configured percent thresholds, both ends
        /// included. A negative candidate power never qualifies.
        /// </summary>
        private static bool IsMatchPowerEligible(int kind, long power, long candidatePower)
        {
            if (candidatePower < 0)
                return false;
            if (kind == 0)
                return (decimal)candidatePower * 100m > (decimal)power * 100m;
            if (kind == 1)
                return (decimal)candidatePower * 100m > (decimal)power * 150m;
            var thresholds = CommonConfig.ChallengeDungeonMatchNormalPowerPercent;
            return (decimal)candidatePower * 100m >= (decimal)power * thresholds[0] && (decimal)candidatePower * 100m <= (decimal)power * thresholds[1];
        }

        /// <summary>
        /// Builds a robot team from the player's own challenge team with a new actor id, aiming for
        /// a power near the player's. The target is power × (1000 + offset) / 1000 with offset from
        /// Next(-10, 10), so 10000 with offset −10 aims at 9900. The power GetTempTeamPower2Target
        /// actually reaches is stored under both "power" and "Power".
        /// </summary>
        private static DData CreateMatchRobot(Player player, long power)
        {
            var robotActorId = IdGenerater.GenerateId();
            var teamDb = TeamData.CreateRefRobotTeam(robotActorId, player.GetTeamDb(TeamType.ChallengeDungeon));
            var targetPower = (decimal)power * (1000 + RandomX.I.Next(-10, 10)) / 1000m;
            // Clamps the decimal target into the non-negative long range before converting it, so
            // an extreme power cannot overflow the cast.
            var robotPower = (long)Math.Min(long.MaxValue, Math.Max(0m, targetPower));
            var realPower = TeamData.GetTempTeamPower2Target(teamDb, robotPower);
            teamDb.SetLong("ActorId", robotActorId);
            teamDb.SetLong("power", realPower);
            teamDb.SetLong("Power", realPower);
            teamDb.SetBoolean("IsRobot", true);
            teamDb.SetInt("dist", player.Role.DistId);
            return teamDb;
        }

        /// <summary>
        /// Fills three candidate slots. Each slot rolls a kind (0: top of the power rank, 1:
        /// stronger than 150%, 2: inside the normal band) and takes the first eligible player from
        /// that kind's shuffled pool, or a robot if none is found. The result is returned only if
        /// this call's round is still the one cached in player.Other when the loop finishes.
        /// </summary>
        private static async ETTask<DData> MatchCandidates(this ChallengeDungeonInfo self, Player player, int chapter, int level)
        {
            ValidateMatchConfig();
            var power = Math.Max(0L, self.Domain.MaxPower);
            var matchId = IdGenerater.GenerateId();
            // The round is cached before any await, so a newer MATCH call made while this one is
            // waiting replaces it, and the matchId check after the loop then makes this call fail.
            var round = new DData("matchId", matchId, "chapter", chapter, "level", level, "expires", DateMgr.Game.Now + MatchLifetimeSeconds, "selfPower", power);
            player.Other.SetData(MatchCacheKey, round);
            var candidates = new List<DData>(3);
            // Starts with the player's own actor id so the player is never offered as a candidate,
            // and grows with each chosen actor so no actor fills two slots.
            var selected = new HashSet<long> { player.ActorId };
            // One pool per kind, filled the first time a slot rolls that kind and then reused by
            // later slots in the same round; teams caches fetched team data by actor id so each
            // actor is fetched at most once.
            var pools = new List<ETModel.RankRecord>[3];
            var teams = new Dictionary<long, DData>();
            for (int slot = 0; slot < 3; slot++)
            {
                var roll = RandomX.I.Next(0, 100);
                var kind = GetMatchKind(roll);
                DData candidate = null;
                try
                {
                    if (pools[kind] == null)
                    {
                        if (kind == 0)
                        {
                            var top = await Api.Rank.QueryTopRecordsAsync((int)RankType.Power, 10);
                            pools[kind] = top == null ? new List<ETModel.RankRecord>() : new List<ETModel.RankRecord>(top);
                        }
                        else
                        {
                            var thresholds = CommonConfig.ChallengeDungeonMatchNormalPowerPercent;
                            // Kind 1's bound is 150% rounded down and then raised by one, which
                            // matches the strict "greater than" test in IsMatchPowerEligible. For
                            // power 1000 this gives 1501 up to long.MaxValue. Kind 2 rounds its
                            // lower bound up and its upper bound down, so both stay inside the
                            // inclusive band.
                            var lower = MatchPowerBoundary(power, kind == 1 ? 150 : thresholds[0], kind == 2);
                            if (kind == 1 && lower < long.MaxValue)
                                lower++;
                            var upper = kind == 1 ? long.MaxValue : MatchPowerBoundary(power, thresholds[1], false);
                            pools[kind] = await PlayerComponentSystem.QueryZonePlayersByPower(PlayerComponent.Instance, lower, upper, player.Guid, 30) ?? new List<ETModel.RankRecord>();
                        }
                        // The pool is shuffled once when it is filled, so each slot that later
                        // draws from it starts from the same random order and skips ids already in
                        // selected.
                        ListHelper.SortRandom(pools[kind]);
                    }
                    foreach (var rank in pools[kind])
                    {
                        var actorId = RadixHelper.UID(rank.Guid);
                        if (selected.Contains(actorId))
                            continue;
                        if (!teams.TryGetValue(actorId, out var teamDb))
                            teams[actorId] = teamDb = await Api.Player.GetTeamAsync(actorId, TeamType.ChallengeDungeon);
                        var teamData = teamDb?.QueryData("team");
                        // A team without both a "slots" list and "SlotInfos" cannot be used in
                        // battle, so that actor is skipped.
                        if (teamData?.QueryIntList("slots", false) == null || teamData.QueryDataList("SlotInfos", false) == null)
                            continue;
                        var candidatePower = TeamData.GetTempTeamPower(teamDb);
                        if (!IsMatchPowerEligible(kind, power, candidatePower))
                            continue;
                        candidate = new DData();
                        candidate.CopyDeeply(teamDb, true);
                        candidate.SetLong("ActorId", actorId);
                        candidate.SetLong("Power", candidatePower);
                        candidate.SetBoolean("IsRobot", false);
                        // The candidate's dist comes from the server config of the app id taken
                        // from the actor id, or 0 when there is no config for it.
                        candidate.SetInt("dist", GameServerConfigCategory.Instance.Get(RadixHelper.AppId(actorId))?.DistId ?? 0);
                        break;
                    }
                }
                catch (Exception exception)
                {
                    Log.Warning($"魔像禁狱候选查询失败，槽位{slot + 1}补机器人：{exception.Message}");
                    // After a failed query this kind's pool is set to empty, so later slots that
                    // roll the same kind skip the query and take a robot.
                    pools[kind] = new List<ETModel.RankRecord>();
                }
                candidate ??= CreateMatchRobot(player, power);
                // Robots are added to selected as well; since each robot gets a new generated id,
                // this only matters for real players.
                selected.Add(candidate.QueryLong("ActorId", 0L));
                candidate.SetInt("slot", slot);
                candidate.SetInt("matchKind", kind);
                candidates.Add(candidate);
            }
            // Another MATCH call may have replaced the cached round during the awaits above; the
            // candidates are attached, and returned, only when the round still belongs to this
            // call.
            var cached = player.Other.QueryData(MatchCacheKey);
            if (cached?.QueryLong("matchId", 0L) != matchId)
                return ResponseUtil.CommonError("Data_Error");
            round.Set("candidates", candidates);
            return new DData("matchVersion", 2, "matchId", matchId, "selfPower", power, "candidates", candidates);
        }

        /// <summary>
        /// Maps a roll from 0 to 99 onto the cumulative weights. With weights {20, 30, 50}, rolls
        /// 0–19 give kind 0, 20–49 give kind 1 and 50–99 give kind 2.
        /// </summary>
        private static int GetMatchKind(int roll)
        {
            var w = CommonConfig.ChallengeDungeonMatchWeights;
            return roll < w[0] ? 0 : roll < w[0] + w[1] ? 1 : 2;
        }

        /// <summary>
        /// Returns the candidate the client picked, or null unless the cached round has the same
        /// matchId, chapter and level, has not expired, holds candidates, and the slot is inside
        /// the list.
        /// </summary>
        private static DData GetSelectedMatch(Player player, DData args, int chapter, int level)
        {
            var round = player.Other.QueryData(MatchCacheKey);
            var slot = args.QueryInt("slot", -1);
            var candidates = round?.QueryDataList("candidates", false);
            if (round == null || args.QueryLong("matchId", 0L) != round.QueryLong("matchId", 0L) || round.QueryInt("chapter", 0) != chapter || round.QueryInt("level", 0) != level || DateMgr.Game.Now > round.QueryInt("expires", 0) || candidates == null || slot < 0 || slot >= candidates.Count)
                return null;
            return candidates[slot];
        }
        /// <summary>
        /// Fills the teams for each team config from the role's heroes. Slot 201 takes a leader and
        /// numbered slots from 101 upward take the others, and a UnitId used by one team is not
        /// used again by a later team. When 201 is already taken, a leader is put aside in units
        /// and goes into 201 of a following team, where it counts toward that team's HeroNum.
        /// </summary>
        private static void QuickTeam(this ChallengeDungeonInfo self)
        {
            var role = self.Domain;
            List<UnitEns> units = null;
            var slots = new Dictionary<int,long>();
            for (int i = 0; i < GlobalConstant.AllHeroSlot.Count; i++)
                slots[GlobalConstant.AllHeroSlot[i]] = 0;

            var units2 = role.UnitContainer.GetSortUnitsByUnitType(UnitType.Hero, 0);
            var used = new HashSet<int>();
            var teamConfigs = RoleTeamConfigCategory.Instance.GetConfigs(42);
            foreach (var configData in teamConfigs)
            {
                var team = role.GetTeam(configData.Id);
                if (team == null)
                    team = role.Teams.Create(configData.Id);

                var num = configData.HeroNum;
                int index = 101;
                for (int i = 0; i < num; i++)
                {
                    // For a new team, slot 201 is empty again after the reset below, so the first
                    // leader put aside earlier (skipping any UnitId already used) fills it before
                    // the sorted list is read.
                    if (units != null && units.Count > 0 && slots[201] == 0)
                    {
                        while (units.Count > 0)
                        {
                            if (!used.Contains(units[0].UnitId))
                                break;
                            units.RemoveAt(0);
                        }
                        if (units.Count > 0)
                        {
                            slots[201] = units[0].IID;
                            used.Add(units[0].UnitId);
                            units.RemoveAt(0);
                            continue;
                        }
                    }
                    while (units2.Count > 0)
                    {
                        if (used.Contains(units2[0].UnitId))
                        {
                            units2.RemoveAt(0);
                            continue;
                        }

                        // A second leader cannot take slot 201 while it is filled, so it is moved
                        // to the put-aside list instead of being placed.
                        if (units2[0].IsLeader() && slots[201] > 0)
                        {
                            if (units == null)
                                units = new List<UnitEns>();
                            units.Add(units2[0]);
                            units2.RemoveAt(0);
                            continue;
                        }
                        break;
                    }
                    // No unused heroes are left, so this team keeps whatever it has so far.
                    if (units2.Count <= 0)
                        break;

                    if (units2[0].IsLeader())
                        slots[201] = units2[0].IID;
                    else
                        slots[index++] = units2[0].IID;
                    used.Add(units2[0].UnitId);
                    units2.RemoveAt(0);
                }
                team.QuickTeam(TeamType.ChallengeDungeon, slots);

                // Clears every slot so that the next team config starts empty.
                for (int i = 0; i < GlobalConstant.AllHeroSlot.Count; i++)
                    slots[GlobalConstant.AllHeroSlot[i]] = 0;
            }
        }

        /// <summary>
        /// Grants every first-clear reward not yet received: levels 1–4 of each earlier chapter,
        /// and levels below Level in the current chapter. With Chapter 3 and Level 2 that is
        /// chapters 1 and 2 in full plus chapter 3 level 1. Each flag is set before its bonus is
        /// given.
        /// </summary>
        public static void ReceiveAllReward(this ChallengeDungeonInfo self)
        {
            for(int chapter = 1; chapter <= self.Chapter; ++chapter)
            {
                int maxLevel = chapter < self.Chapter ? 4 : self.Level - 1;
                for (int level = 1; level <= maxLevel; ++level)
                {
                    if (self.IsRewardReceived(chapter, level))
                        continue;

                    self.SetRewardReceived(chapter, level);
                    var rewards = self.GetFirstReward(chapter, level, RandomX.I);
                    self.Domain.GiveBonus(rewards, "挑战之境");
                }
            }
        }

        /// <summary>
        /// Older single-opponent matching: asks for up to five zone players with power between 70%
        /// and 120% of the role's MaxPower and takes the first whose team power is within 25% of
        /// it. Otherwise it returns a robot whose power is MaxPower shifted by about ±1%.
        /// </summary>
        private static async ETTask<DData> MatchTeam(this ChallengeDungeonInfo self, int chapter, int level)
        {
            DData teamDb = null;
            var power = self.Domain.MaxPower;
            var roundNum = chapter * 100 + level;
            var minPower = (long)(power * 0.7f);
            var maxPower = (long)(power * 1.2f);
            var list = await PlayerComponentSystem.QueryZonePlayersByPower(PlayerComponent.Instance, minPower, maxPower, self.Domain.Guid, 5);
            if (list != null && list.Count > 0)
            {
                foreach (var @record in list)
                {
                    var actorId = RadixHelper.UID(@record.Guid);
                    var db = await Api.Player.GetTeamAsync(actorId, TeamType.ChallengeDungeon);
                    if (db == null)
                        continue;
                    var power2 = TeamData.GetTempTeamPower(db);
                    var diff = Math.Abs(power2 - power);
                    if (diff > power * 0.25)
                        continue;
                    teamDb = db;
                    break;
                }
            }

            if (teamDb != null)
                return teamDb;

            var robotActorId = IdGenerater.GenerateId();
            var teamData = self.Domain.Player.GetTeamDb(TeamType.ChallengeDungeon);
            var teamDb2 = TeamData.CreateRefRobotTeam(robotActorId, teamData);
            var power3 = power + (long)(power * RandomX.I.Next(-10, 10) / 1000f);
            var realPower = TeamData.GetTempTeamPower2Target(teamDb2, power3);

            teamDb2.SetLong("ActorId", robotActorId);
            teamDb2.SetLong("power", realPower);
            teamDb2.SetBoolean("IsRobot", true);

            return teamDb2;
        }
        /// <summary>
        /// Checks at most the first three rank members and returns the first team whose computed
        /// power is within 15% of the recorded rank power; returns null if none qualifies or the
        /// list is empty.
        /// </summary>
        private static async ETTask<DData> GetMatchTeamDb(List<RankMember> list)
        {
            if (list == null || list.Count <= 0)
                return null;

            var num = Math.Min(3, list.Count);
            for (int i = 0; i < num; i++)
            {
                var record = list[i];
                var power = record.Power;
                var actorId = RadixHelper.UID(record.Guid);
                var teamDb = await Api.Player.GetTeamAsync(actorId, TeamType.ChallengeDungeon);
                if (teamDb == null)
                    continue;
                var power2 = TeamData.GetTempTeamPower(teamDb);
                var diff = Math.Abs(power2 - record.Power);
                if (diff > power * 0.15)
                    continue;
                return teamDb;
            }

            return null;
        }

        /// <summary>
        /// Creates any missing team for the configs returned for 42, and only if it created one
        /// does it auto-fill all of them with QuickTeam, so teams that were already set up are left
        /// alone.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_INIT(this ChallengeDungeonInfo self, Player player, DData args)
        {
            bool change = false;
            var teamConfigs = RoleTeamConfigCategory.Instance.GetConfigs(42);
            foreach (var configData in teamConfigs)
            {
                var team = player.GetTeam(configData.Id);
                if (team == null)
                {
                    player.TeamContainer.Create(configData.Id);
                    change = true;
                }
            }

            if (change)
                self.QuickTeam();

            return ResponseUtil.Success;
        }
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_QUICKTEAM(this ChallengeDungeonInfo self, Player player, DData args)
        {
            self.QuickTeam();
            return ResponseUtil.Success;
        }
        /// <summary>
        /// Starts a battle for a level. The "day" argument must equal the player's current server
        /// day, so a request from before a day rollover is rejected. A client using version-2
        /// matching must send a valid cached candidate. A client without it is refused while a
        /// match round is cached, unless the level is in Single state.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_START(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var day = args.QueryInt("day", 0);
            if (day != player.Daily.ServerDay)
                return ResponseUtil.CommonError("Data_Error");

            var errStr = self.CanChallenge(chapter, level);
            if (!String.IsNullOrEmpty(errStr))
                return ResponseUtil.CommonError(errStr);

            DData teamDb = null;
            var matchCached = player.Other.QueryData(MatchCacheKey);
            var matched = args.QueryInt("matchVersion", 0) == 2;
            var singleTarget = self.GetLevelState(chapter, level) == ChallengeDungeonState.Single;
            if (matched)
            {
                if (singleTarget)
                    return ResponseUtil.CommonError("Data_Error");
                teamDb = GetSelectedMatch(player, args, chapter, level);
                if (teamDb == null)
                    return ResponseUtil.CommonError("Data_Error");
                // The cache is read again because GetSelectedMatch has just checked the round;
                // "started" is present when START already succeeded for this round.
                matchCached = player.Other.QueryData(MatchCacheKey);
                var started = matchCached.QueryData("started");
                if (started != null)
                {
                    // A repeated START returns the saved response only when it names the same slot
                    // and the battle seed is still the one saved, so a retry cannot switch to
                    // another candidate.
                    if (matchCached.QueryInt("selectedSlot", 0) != args.QueryInt("slot", 0) || player.GetBattleSeed(BattleType.Challenge) != started.QueryLong("seed", 0L))
                        return ResponseUtil.CommonError("Data_Error");
                    return started;
                }
            }
            else if (matchCached != null && !singleTarget)
                return ResponseUtil.CommonError("Data_Error");
            var seed = IdGenerater.GenerateId();
            var response = new DData();
            BattleType battleType;
            var state = self.GetLevelState(chapter, level);
            // Single state uses every team config: the first sets up the battle with the seed, and
            // the rest are added as extra player-side teams.
            if (state == ChallengeDungeonState.Single)
            {
                battleType = BattleType.ChallengeSingle;
                var configs = RoleTeamConfigCategory.Instance.GetConfigs(42);
                for (int i = 0; i < configs.Count; i++)
                {
                    if (i == 0)
                        player.AddBattle(battleType, seed, (TeamType)configs[i].TeamType, true);
                    else
                        player.AddBattleTeam(battleType, BattleCamp.Player, (TeamType)configs[i].TeamType, true);
                }
            }
            else
            {
                battleType = BattleType.Challenge;
                if (teamDb != null)
                {
                    // The chosen candidate replaces any battle teams left over from earlier.
                    player.RemoveBattleTeams(battleType);
                    player.AddBattleTeam(battleType, BattleCamp.Player, teamDb, false);
                }
                // 魔像挑战
                var teams = player.GetBattleTeams(battleType);
                // 至少要有两队队伍
                if (teams == null || teams.QueryInt("maxteam", 0) <= 1)
                    return ResponseUtil.CommonError("Data_Error");

                // Without a version-2 candidate, the assist is a copy of whatever "team2" the
                // battle teams hold, for example the team placed there by the older MATCH path.
                if (teamDb == null && teams.QueryData("team2") != null)
                {
                    teamDb = new DData();
                    teamDb.CopyDeeply(teams.QueryData("team2"), true);
                }

                player.AddBattle(battleType, seed, TeamType.ChallengeDungeon, true);
                player.Role.AddTaskRecord(1138, 1);
            }

            // The bless value is worked out from the stay days, today's passes and the stored
            // bless with the configured rates, the same way UpdateDaily does.
            var bless = BattleHelper.GetBlessValue(self.GetStayDay(),
                CommonConfig.ChallengeDungeonBless,
                self.GetDailyPass(),
                CommonConfig.ChallengeDungeonBlessDown,
                Fix64.one,
                CommonConfig.ChallengeDungeonBlessMax,
                self.GetBless());
            
            var fills = new DData();
            fills.Set("day", day);
            fills.Set("bless", bless);
            // The assist is saved with the chapter and level it was chosen for; BALANCE rejects a
            // settlement for any other level and uses the assist to decide on sending thanks.
            if (teamDb != null)
            {
                fills.Set("assist", teamDb);
                fills.SetInt("assistChapter", chapter);
                fills.SetInt("assistLevel", level);
            }

            player.AddBattleFills(battleType, fills);

            var targetLevel = chapter * 10 + level;
            response.Set("seed", seed);
            response.Set("bless", bless);
            if (matched)
            {
                response.SetData("teamDb", teamDb);
                response.SetData("selfTeam", player.GetBattleTeam(battleType));
                // The selected slot and the whole response are kept in the match round, so a
                // repeated START with the same slot and seed returns the same battle.
                matchCached.SetInt("selectedSlot", args.QueryInt("slot", 0));
                matchCached.SetData("started", response);
            }
            
            return response;
        }
        /// <summary>
        /// Starts a skipped ("jump") battle, which needs the feature to be unlocked, the level to
        /// be challengeable, and the sent seed to equal the seed of the battle START created for
        /// this level's battle type. BattleHelper.StartJumpBattle fills the response or returns an
        /// error.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_JUMP(this ChallengeDungeonInfo self, Player player, DData args)
        {
            if (!player.IsUnlock((int)UnLockType.ChallengeDungeon))
                return ResponseUtil.CommonError("Data_Error");

            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var day = args.QueryInt("day", 0);

            var errStr = self.CanChallenge(chapter, level);
            if (!String.IsNullOrEmpty(errStr))
                return ResponseUtil.CommonError(errStr);
            var seed = args.QueryLong("seed", 0L);
            var state = self.GetLevelState(chapter, level);
            BattleType battleType;
            if (state == ChallengeDungeonState.Single)
                battleType = BattleType.ChallengeSingle;
            else
                battleType = BattleType.Challenge;
            if (seed != player.GetBattleSeed(battleType))
                return ResponseUtil.CommonError("Battle_NotMatch");

            var response2 = new DData();
            var errObj = await BattleHelper.StartJumpBattle(battleType, player, args, response2);
            if (errObj != null)
                return errObj;
            
            return response2;
        }
        /// <summary>
        /// Settles a battle. The battle type comes from the level state. A jump reuses the stored
        /// battle, otherwise the battle is checked through QueryBattleAuto. The reported win must
        /// match the battle's own result, and an assist must belong to this chapter and level. Only
        /// then is the battle removed and, on a win, progress and rewards applied.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_BALANCE(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var isWin = args.QueryBoolean("isWin", false);
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var state = self.GetLevelState(chapter, level);
            BattleType battleType;
            if (state == ChallengeDungeonState.Single)
                battleType = BattleType.ChallengeSingle;
            else
                battleType = BattleType.Challenge;

            var errStr2 = self.CanChallenge(chapter, level);
            if (!String.IsNullOrEmpty(errStr2))
                return player.CommonError(battleType, errStr2);
            
            var isJump = args.QueryBoolean("isJump", false);
            // A jump settlement uses the battle already stored on the player; if there is none, or
            // this is not a jump, the battle is checked again.
            DData battleDb = isJump ? player.GetBattleDb(battleType) : null;
            if (battleDb == null)
            {
                battleDb = await BattleHelper.QueryBattleAuto(battleType, player, args, BattleCheckKind.Default);
                if (battleDb != null && !battleDb.IsSuccess())
                    return player.CommonError(battleType, battleDb);
            }

            if (battleDb == null || battleDb.QueryBoolean("iswin", false) != isWin)
                return player.CommonError(battleType, "Battle_NotMatch");

            var fills = player.GetBattleFills(battleType);
            var assist = fills?.QueryData("assist");
            if (assist != null && (fills.QueryInt("assistChapter", 0) != chapter || fills.QueryInt("assistLevel", 0) != level))
                return player.CommonError(battleType, "Data_Error");
            player.RemoveBattle(battleType);
            var response = new DData();

            var targetLevel = chapter * 10 + level;
            if(isWin) {
                switch(state)
                {
                case ChallengeDungeonState.Single:
                    // Winning the single stage opens the multi stage of the same level, and Level
                    // stays where it is.
                    self.IsMulti = true;
                    break;
                case ChallengeDungeonState.Multi:
                    // Rank 1018 gets chapter × 100 + level, so chapter 2 level 3 records 203.
                    var num = chapter * 100 + level;
                    await Api.Rank.TryInsertAsync(1018, self.Domain.Guid, num);
                    self.IsMulti = false;
                    ++self.Level;
                    // Past the last level the chapter moves on: Chapter 2 Level 4 becomes Chapter
                    // 3 Level 1.
                    if (self.Level > MaxLevel)
                    {
                        ++self.Chapter;
                        self.Level = 1;
                    }
                    self.AddDailyPass(1);
                    player.Role.AddChargeBuff2Times(47);
                    break;
                case ChallengeDungeonState.Repeat:
                    self.ChallengeTimes++;
                    break;
                }

                // State is read before progress changes, so the reward is for the level just
                // played: the single reward only for Single, the multi reward for Multi and
                // Repeat.
                var bonus = self.GetLevelReward(chapter, level, state != ChallengeDungeonState.Single, RandomX.I);
                player.GiveBonus(bonus, "挑战之境");
                // Thanks are sent only for a first Multi clear helped by a real player; robots and
                // repeat clears send none.
                if (state == ChallengeDungeonState.Multi && assist != null && !assist.QueryBoolean("IsRobot", false))
                    self.QueueChallengeThanks(player, assist, chapter, level);
            }
            // The bonus export happens on a loss as well, so a lost battle still returns a "bonus"
            // entry.
            var response2 = player.Role.ExportBonus();
            response.Set("bonus", response2);
            response.Set("isWin", isWin);
            return response;
        }
        /// <summary>
        /// Version 2 clients get three candidates and pick one at START. Other clients have any
        /// cached round removed and get one matched team at once, put on the player's side of the
        /// Challenge battle.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_MATCH(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var errStr = self.CanChallenge(chapter, level);
            if (!String.IsNullOrEmpty(errStr))
                return ResponseUtil.CommonError(errStr);

            if (args.QueryInt("matchVersion", 0) == 2)
                return await MatchCandidates(self, player, chapter, level);
            player.Other.Remove(MatchCacheKey);
            var teamDb = await MatchTeam(self, chapter, level);
            if (teamDb == null || teamDb.Count <= 0)
                return ResponseUtil.CommonError("Data_Error");
            var battleType = BattleType.Challenge;
            player.RemoveBattleTeams(battleType);
            player.AddBattleTeam(battleType, BattleCamp.Player, teamDb, false);

            return new DData("teamDb", teamDb);
        }
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_RECEIVEFIRST(this ChallengeDungeonInfo self, Player player, DData args)
        {
            // Claiming all skips the per-level checks; ReceiveAllReward only covers levels below
            // the current progress.
            if (args.QueryBoolean("isAll", false))
            {
                self.ReceiveAllReward();
                return ResponseUtil.Success;
            }

            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var errCode = self.CanReceiveFirstReward(chapter, level);
            if (!String.IsNullOrEmpty(errCode))
                return ResponseUtil.CommonError(errCode);

            self.SetRewardReceived(chapter, level);
            var bonus = self.GetFirstReward(chapter, level, RandomX.I);
            player.GiveBonus(bonus, "挑战之境");

            return ResponseUtil.Success;
        }
        /// <summary>
        /// Uses up all remaining daily attempts at once, giving one multi reward per attempt. Level
        /// 1 maps back to level 4 of the previous chapter: Chapter 3 Level 1 becomes chapter 2
        /// level 4. Otherwise the current Chapter and Level are used as they stand.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_QUICK(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var errCode = self.CanQuick();
            if (!String.IsNullOrEmpty(errCode))
                return ResponseUtil.CommonError(errCode);

            var times = self.GetMaxChallengeTimes() - self.ChallengeTimes;
            if (times <= 0)
                return ResponseUtil.CommonError("ChallengeDungeon_NoTimes");

            int chapter = self.Chapter;
            int level = self.Level;
            if (level == 1)
            {
                chapter -= 1;
                level = 4;
            }
            if (chapter < 1)
                return ResponseUtil.CommonError("Data_Error");

            // With 5 allowed and 2 used, times is 3, so ChallengeTimes becomes 5 and three rewards
            // are given.
            self.ChallengeTimes += times;
            for (int i = 0; i < times; i++)
            {
                var bonus = self.GetLevelReward(chapter, level, true, RandomX.I);
                player.GiveBonus(bonus, "挑战之境小助手");
            }

            var targetLevel = chapter * 10 + level;
            var response = new DData();
            response.Set("times", times);
            response.Set("chapter", chapter);
            response.Set("level", level);
            var response2 = player.Role.ExportBonus();
            response.Set("bonus", response2);
            return response;
        }

        /// <summary>
        /// Uses one daily attempt to give a multi reward for a level in Repeat state without a
        /// battle; any other state, or a chapter below 1, is rejected.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_SWEEP(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var times = self.GetMaxChallengeTimes() - self.ChallengeTimes;
            if (times <= 0)
                return ResponseUtil.CommonError("ChallengeDungeon_NoTimes");

            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var state = self.GetLevelState(chapter, level);
            if (chapter <= 0 || state != ChallengeDungeonState.Repeat)
                return ResponseUtil.CommonError("Data_Error");

            self.ChallengeTimes += 1;
            var bonus = self.GetLevelReward(chapter, level, true, RandomX.I);
            player.GiveBonus(bonus, "挑战之境扫荡");

            var targetLevel = chapter * 10 + level;

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Adds one thanks entry, keyed by sender guid, chapter and level, to the outbox unless
        /// that key is already there. The target must be a real actor other than the sender, and
        /// templates must be configured. A random template is chosen, and DispatchChallengeThanks
        /// is queued on the player.
        /// </summary>
        private static void QueueChallengeThanks(this ChallengeDungeonInfo self, Player player, DData assist, int chapter, int level)
        {
            var target = assist.QueryLong("ActorId", 0L);
            var templates = CommonConfig.ChallengeDungeonThanksTemplates;
            if (target == 0L || target == player.ActorId || templates == null || templates.Length == 0) return;
            var key = player.Guid + ":" + chapter + ":" + level;
            // A new DData built from the stored outbox is changed and stored back with SetData
            // rather than changing the stored object in place.
            var outbox = new DData(self.GetData(ThanksOutboxKey) ?? new DData());
            if (outbox.ContainsKey(key)) return;
            var entry = new DData("key", key, "id", IdGenerater.GenerateId(), "sender", player.Guid, "target", target, "template", templates[RandomX.I.Next(0, templates.Length)], "playerName", player.Name, "chapter", chapter, "level", level, "created", DateMgr.Game.Now);
            outbox.SetData(key, entry);
            self.SetData(ThanksOutboxKey, outbox);
            player.SendAction(DispatchChallengeThanks, "DispatchChallengeThanks");
        }

        /// <summary>
        /// Saves the outbox, together with Chapter, Level and IsMulti as p1–p3, to the role's Redis
        /// record, and only then pushes each entry to its target. Entries stay in the outbox until
        /// the target acks them, and ChallengeThanksRetryAt blocks another dispatch for 300 seconds
        /// after a save succeeds.
        /// </summary>
        public static async ETTask DispatchChallengeThanks(this Role role)
        {
            var challengeInfo = role.ChallengeDungeonInfo;
            var outbox = challengeInfo.GetData(ThanksOutboxKey);
            if (outbox == null || outbox.Count == 0) return;
            var now = DateMgr.Game.Now;
            // During the wait after a successful dispatch the call does nothing, so entries are
            // not pushed again and again while acks are still on their way.
            if (now < role.Player.Other.QueryInt("ChallengeThanksRetryAt", 0)) return;
            try
            {
                var key = RedisConst.GenerateKey(role.DomainKey, challengeInfo.DataKey);
                await Redis.USER.SafeUpdateDDataAsync(key, new DData(ThanksOutboxKey, outbox, "p1", challengeInfo.Chapter, "p2", challengeInfo.Level, "p3", challengeInfo.IsMulti));
                role.Player.Other.SetInt("ChallengeThanksRetryAt", now + 300);
                foreach (var item in outbox)
                {
                    if (!(item.Value is DData entry)) continue;
                    Api.Player.Push(entry.QueryLong("target", 0L), "ChallengeDungeonThanksPush", new DData(entry));
                }
            }
            catch (Exception exception)
            {
                Log.Error($"魔像禁狱致谢出箱暂未投递，保留待重试：{exception}");
            }
        }

        /// <summary>
        /// Handles a thanks push on the helper's side. Entries for another actor, or without key,
        /// sender or id, are ignored. The first copy of a key is stored with the helper's name
        /// added; a repeat keeps the stored record. In both cases the inbox is saved, the chat
        /// message is sent and an ack goes back, so a lost ack is simply sent again on the next
        /// push.
        /// </summary>
        public static async ETTask ReceiveChallengeThanks(this Role role, DData entry)
        {
            if (entry.QueryLong("target", 0L) != role.ActorId) return;
            var key = entry.QueryString("key", null);
            var sender = entry.QueryString("sender", null);
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(sender) || entry.QueryLong("id", 0L) == 0L) return;
            var challengeInfo = role.ChallengeDungeonInfo;
            var inbox = new DData(challengeInfo.GetData(ThanksInboxKey) ?? new DData());
            var created = !inbox.ContainsKey(key);
            if (created)
            {
                var record = new DData(entry);
                record.SetString("helperName", role.Name);
                inbox.SetData(key, record);
                challengeInfo.SetData(ThanksInboxKey, inbox);
            }
            var redisKey = RedisConst.GenerateKey(role.DomainKey, challengeInfo.DataKey);
            await Redis.USER.SafeUpdateDDataAsync(redisKey, new DData(ThanksInboxKey, inbox));
            SendChallengeThanks(role, inbox.QueryData(key));
            Api.Player.Push(sender, "ChallengeDungeonThanksAck", new DData("key", key, "id", entry.QueryLong("id", 0L), "target", role.ActorId));
        }

        /// <summary>
        /// Removes an outbox entry only when the ack's key, id and target all match what was sent,
        /// so an ack for an older or different entry leaves it in place.
        /// </summary>
        public static void AcknowledgeChallengeThanks(this Role role, DData args)
        {
            var challengeInfo = role.ChallengeDungeonInfo;
            var outbox = challengeInfo.GetData(ThanksOutboxKey);
            var key = args.QueryString("key", null);
            var entry = string.IsNullOrEmpty(key) ? null : outbox?.QueryData(key);
            if (entry == null || entry.QueryLong("id", 0L) != args.QueryLong("id", 0L) || entry.QueryLong("target", 0L) != args.QueryLong("target", 0L))
                return;
            var next = new DData(outbox);
            next.Remove(key);
            challengeInfo.SetData(ThanksOutboxKey, next);
        }

        /// <summary>
        /// Builds the chat text from the entry's template, sender name, helper name, chapter and
        /// level, joined by "|", and sends it to the role as a private, chat-only message that uses
        /// the entry id as message id.
        /// </summary>
        private static void SendChallengeThanks(Role role, DData entry)
        {
            var text = "$" + entry.QueryString("template", null) + "|" + entry.QueryString("playerName", null) + "|"
                + entry.QueryString("helperName", null) + "|" + entry.QueryInt("chapter", 0)
                + "|$ChallengeDungeon_1-" + entry.QueryInt("level", 0);
            role.SendMessage((ushort)MessageChatId.CHALLENGEDUNGEON, new DData("id", entry.QueryLong("id", 0L), "type", (int)MessageType.Private, "data", new object[] { text }, "chatOnly", true));
        }

        /// <summary>
        /// Sends the inbox to the client again as chat messages in ascending id order, only the
        /// newest 50: with 70 records, indexes 20 to 69 are sent.
        /// </summary>
        public static void SyncChallengeThanks(this Role role)
        {
            var inbox = role.ChallengeDungeonInfo.GetData(ThanksInboxKey);
            if (inbox == null) return;
            var records = new List<DData>();
            foreach (var item in inbox)
                if (item.Value is DData entry)
                    records.Add(entry);
            records.Sort((left, right) => left.QueryLong("id", 0L).CompareTo(right.QueryLong("id", 0L)));
            for (int index = Math.Max(0, records.Count - 50); index < records.Count; index++)
                SendChallengeThanks(role, records[index]);
        }

        /// <summary>
        /// Reward config ids are chapter × 100 + level × 10 + flag, so dividing the largest id by
        /// 100 gives the last chapter; id 543 gives 5.
        /// </summary>
        public static int GetMaxChapter()
        {
            var maxId = ChallengeDungeonRewardConfigCategory.Instance.MaxId;
            return maxId / 100;
        }
        /// <summary>
        /// Counts single-mode progress as 4 levels × MaxSingleLayer layers per chapter. Chapter 2,
        /// level 3, layer 1 gives 12 + 6 + 1 = 19.
        /// </summary>
        public static int GetTotalSingleLevel(int chapter, int level, int layer = 0)
        {
            return (chapter - 1) * 4 * MaxSingleLayer + (level - 1) * MaxSingleLayer + layer;
        }
        /// <summary>
        /// Counts levels across chapters at 4 per chapter: chapter 2 level 3 is 7.
        /// </summary>
        public static int GetTotalMultiLevel(int chapter, int level)
        {
            return (chapter - 1) * 4 + level;
        }

        /// <summary>
        /// Lock and Complete give an error key; every other state gives an empty string, which
        /// callers read as allowed.
        /// </summary>
        public static string CanChallenge(this ChallengeDungeonState state)
        {
            switch(state)
            {
            case ChallengeDungeonState.Lock:
                return "ChallengeDungeon_Lock";
            case ChallengeDungeonState.Complete:
                return "ChallengeDungeon_Complete";
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// Stay days are kept in field "p5"; UpdateDaily adds one on each day without a pass and
        /// resets it to 1 after a day with passes.
        /// </summary>
        public static int GetStayDay(this ChallengeDungeonInfo self)
        {
            return self.GetInt("p5", 0);
        }
        public static void SetStayDay(this ChallengeDungeonInfo self, int value)
        {
            self.SetInt("p5", value);
        }
        public static void AddStayDay(this ChallengeDungeonInfo self, int value)
        {
            var day = self.GetStayDay() + value;
            self.SetInt("p5", day);
        }

        /// <summary>
        /// Daily passes are kept in "p6"; BALANCE adds one for each Multi win, and UpdateDaily
        /// clears it.
        /// </summary>
        public static int GetDailyPass(this ChallengeDungeonInfo self)
        {
            return self.GetInt("p6", 0);
        }
        public static void SetDailyPass(this ChallengeDungeonInfo self, int value)
        {
            self.SetInt("p6", value);
        }
        public static void AddDailyPass(this ChallengeDungeonInfo self, int value)
        {
            var day = self.GetDailyPass() + value;
            self.SetInt("p6", day);
        }

        /// <summary>
        /// Bless is kept in "p7" as a Fix64, reading and writing with 10000 passed to GetFix64 and
        /// SetFix64.
        /// </summary>
        public static Fix64 GetBless(this ChallengeDungeonInfo self)
        {
            return self.GetFix64("p7", 10000);
        }
        public static void SetBless(this ChallengeDungeonInfo self, Fix64 value)
        {
            self.SetFix64("p7", value, 10000);
        }
        public static void AddBless(this ChallengeDungeonInfo self, Fix64 value)
        {
            var v = self.GetBless() + value;
            self.SetFix64("p7", v, 10000);
        }

        /// <summary>
        /// Clears the daily attempts, stay days, daily passes and bless all at once.
        /// </summary>
        public static void ResetDailyState(this ChallengeDungeonInfo self)
        {
            self.ChallengeTimes = 0;
            self.SetStayDay(0);
            self.SetDailyPass(0);
            self.SetBless(Fix64.zero);
        }

        /// <summary>
        /// Daily rollover for unlocked roles. Attempts go back to zero. After a day with passes,
        /// bless is worked out from yesterday's stay days and passes and stay days become 1.
        /// Otherwise stay days go up by one. Passes are cleared either way.
        /// </summary>
        public static void UpdateDaily(this ChallengeDungeonInfo self)
        {
            if (!self.Domain.IsUnlock((int)UnLockType.ChallengeDungeon))
                return;

            self.ChallengeTimes = 0;
            if (self.GetDailyPass() > 0)
            {
                var bless = BattleHelper.GetBlessValue(self.GetStayDay(), 
                    CommonConfig.ChallengeDungeonBless,
                    self.GetDailyPass(),
                    CommonConfig.ChallengeDungeonBlessDown,
                    Fix64.one,
                    CommonConfig.ChallengeDungeonBlessMax,
                    self.GetBless());
                self.SetBless(bless);
                self.SetStayDay(1);
            }
            else
            {
                self.AddStayDay(1);
            }

            self.SetDailyPass(0);
        }

        /// <summary>
        /// Fixed at 5 daily attempts, shared by repeat battles, QUICK and SWEEP.
        /// </summary>
        public static int GetMaxChallengeTimes(this ChallengeDungeonInfo self)
        {
            return 5;
        }

        /// <summary>
        /// Flag 2 is the multi reward and flag 1 the single reward.
        /// </summary>
        public static List<BonusInfo> GetLevelReward(this ChallengeDungeonInfo self, int chapter, int level, bool isMulti, RandomX random = null)
        {
            return self.GetReward(chapter, level, isMulti ? 2 : 1, random);
        }
        /// <summary>
        /// Flag 3 is the first-clear reward.
        /// </summary>
        public static List<BonusInfo> GetFirstReward(this ChallengeDungeonInfo self, int chapter, int level, RandomX random = null)
        {
            return self.GetReward(chapter, level, 3, random);
        }
        /// <summary>
        /// Looks up reward id chapter × 100 + level × 10 + flag; chapter 2 level 3 gives 231, 232
        /// and 233 for the single, multi and first-clear rewards. A missing config gives an empty
        /// list. Without the extra Rewards array only the fixed bonuses are returned.
        /// </summary>
        private static List<BonusInfo> GetReward(this ChallengeDungeonInfo self, int chapter, int level, int flag, RandomX random)
        {
            var id = chapter * 100 + level * 10 + flag;
            var config = ChallengeDungeonRewardConfigCategory.Instance.Get(id);
            if(config == null) {
                return new List<BonusInfo>();
            }
            if (config.Rewards == null || config.Rewards.Length == 0)
            {
                return config.GetBonusInfos();
            }

            var rewards = new List<BonusInfo>();
            rewards.AddRange(config.GetBonusInfos());
            if (config.Rewards != null && config.Rewards.Length > 0)
            {
                // Extra rewards are (type, count, rate) triples. An entry whose rate is above zero
                // is skipped when the draw from random.Next(100f, 10000) is not below that rate.
                // With rate zero or no random every entry is added.
                for (int i = 0; i < config.Rewards.Length; i += 3)
                {
                    var type = config.Rewards[i].int_value;
                    var num = config.Rewards[i + 1].int_value;
                    var rate = config.Rewards[i + 2];
                    if (rate > Fix64.zero && random != null && (Fix64)random.Next(100f, 10000) >= rate)
                        continue;
                    var data = BonusInfo.Build(type, num, 0, rate.flt_value);
                    rewards.Add(data);
                }
            }

            return rewards;
        }

        /// <summary>
        /// Works out a level's state from progress. Out of range or ahead of progress is Lock. The
        /// current level is Single or Multi depending on IsMulti. The level just before it is
        /// Repeat, and older levels are Complete. With Chapter 3 and Level 2: (3,2) is Single,
        /// (3,1) Repeat, (3,3) Lock and (2,4) Complete.
        /// </summary>
        public static ChallengeDungeonState GetLevelState(this ChallengeDungeonInfo self, int chapter, int level)
        {
            if (chapter < 1 || level < 1 || level > MaxLevel)
            {
                return ChallengeDungeonState.Lock;
            }
            // Chapters after the last configured one stay locked even if progress has moved past
            // them.
            if(self.Chapter < chapter || chapter > GetMaxChapter())
            {
                return ChallengeDungeonState.Lock;
            }
            if(self.Chapter == chapter) {
                if(self.Level < level) {
                    return ChallengeDungeonState.Lock;
                }
                if(self.Level == level) {
                    return self.IsMulti ? ChallengeDungeonState.Multi : ChallengeDungeonState.Single;
                }
                if(self.Level == level + 1) {
                    return ChallengeDungeonState.Repeat;
                }
                return ChallengeDungeonState.Complete;
            }

            // When the current level is the first of a chapter, the level just before it is level
            // 4 of the previous chapter: with Chapter 3 and Level 1, (2,4) is Repeat.
            if(level == 4 && self.Chapter == chapter + 1 && self.Level == 1)
                return ChallengeDungeonState.Repeat;

            return ChallengeDungeonState.Complete;
        }
        public static string CanChallenge(this ChallengeDungeonInfo self, int chapter, int level)
        {
            var state = self.GetLevelState(chapter, level);

            var errStr = state.CanChallenge();
            if (!String.IsNullOrEmpty(errStr))
                return errStr;
            
            // Only Repeat battles use up daily attempts, so only Repeat is checked against the
            // daily limit.
            if(state == ChallengeDungeonState.Repeat && self.ChallengeTimes > self.GetMaxChallengeTimes())
            {
                return "ChallengeDungeon_NoTimes";
            }

            return String.Empty;
        }
        /// <summary>
        /// Quick claiming needs progress past chapter 1 level 1 and a role level of at least 110;
        /// both failures give the same error key.
        /// </summary>
        public static string CanQuick(this ChallengeDungeonInfo self)
        {
            if (self.Chapter == 1 && self.Level == 1)
                return "ChallengeDungeon_Assist";
            if (self.Domain.Level < 110)
                return "ChallengeDungeon_Assist";

            return String.Empty;
        }

        /// <summary>
        /// Numbers a level across chapters, 4 per chapter, to index its first-clear flag: chapter 2
        /// level 3 is flag 7.
        /// </summary>
        public static int GetRewardNum(this ChallengeDungeonInfo self, int chapter, int level)
        { 
            var num = (chapter - 1) * 4 + level;
            return num;
        }
        public static bool IsRewardReceived(this ChallengeDungeonInfo self, int chapter, int level)
        {
            var num = self.GetRewardNum(chapter, level);
            return ChallengeDungeonInfo.RewardValue.Get(self, num) > 0;
        }
        public static void SetRewardReceived(this ChallengeDungeonInfo self, int chapter, int level)
        {
            var num = self.GetRewardNum(chapter, level);
            ChallengeDungeonInfo.RewardValue.Set(self, num, 1);
        }
        public static void ClearRewardRec(this ChallengeDungeonInfo self)
        {
            ChallengeDungeonInfo.RewardValue.Clear(self);
        }
        /// <summary>
        /// A first-clear reward needs the flag to be unset and a state ordered at or after Complete
        /// in the enum; every state below Complete is rejected as unfinished.
        /// </summary>
        public static string CanReceiveFirstReward(this ChallengeDungeonInfo self, int chapter, int level)
        {
            if (self.IsRewardReceived(chapter, level))
                return "Reward_Received";
            var state = self.GetLevelState(chapter, level);
            if (state < ChallengeDungeonState.Complete) // 未完成  不能领首次奖励
                return "Activity_NotFinish";

            return string.Empty;
        }
    }
}
