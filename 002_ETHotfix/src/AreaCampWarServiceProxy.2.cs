/*
 * Runs the camp war's battle requests, dispatch commands, service lifecycle and the season timer
 * that moves it through stages 1 to 17. An attack request is validated, then handed to
 * ExecuteCampWarAttackAsync. That method loads both teams, checks everything again because the
 * awaits let state change, registers a battle reservation, and then runs and confirms the fight.
 * Dispatch commands follow the same rule: snapshot the ids, await remote data, re-read members and
 * cities, then validate before acting. The chained timer calls OnTimer for each stage and stores
 * the stage in Profile.State after its handler finishes, so Start and Reload can resume from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 余烬纷争玩法
    /// </summary>
    public partial class AreaCampWarServiceProxy : AreaPlayServiceProxy, IAreaThemeController
    {
        /// <summary>
        /// Cities without real guards take the immediate-attack path and get no reservation.
        /// Guarded cities need an await for both teams and powers. After that the battle, truce,
        /// city and cost checks run again, and the out parameters of GetCampWarAttackError replace
        /// the costs and time passed in, so the reservation uses values from the current state. The
        /// reservation is registered for both members, gets a 60000 ms timeout, and is then run and
        /// confirmed.
        /// </summary>
        async ETTask<DData> ExecuteCampWarAttackAsync(DData args, AreaCampWarMember attacker,
            AreaCampWarMember? commander, AreaCampWarCity requestedCity,
            bool isDispatch, int attackTokenCost, int moveTokenCost, int quickMarchCost, long now,
            bool dispatchTargetOnline = false, DData? attackerTeamSnapshot = null)
        {
            // A dispatch that names an enemy at a city with no real guards is rejected here
            // instead of falling through to the immediate attack below.
            if (isDispatch && args.QueryLong("enemy") > 0 && !HasRealGuards(requestedCity))
                return BuildDynamicCityFailure(args, requestedCity, "CampWar_TargetInvalid");
            // Reached by a normal attack on an unguarded city, or by a dispatch that named no
            // enemy.
            if (!HasRealGuards(requestedCity))
                return ExecuteCampWarImmediateAttack(args, attacker, requestedCity, isDispatch,
                    attackTokenCost, moveTokenCost, quickMarchCost, now);

            var enemyGuid = args.QueryLong("enemy");
            // An enemy id of zero or less leaves the defender null, and the next check rejects a
            // null defender.
            var requestedDefender = enemyGuid > 0
                ? self.Data.Members.GetMember(enemyGuid.UID())
                : null;
            // The defender must belong to the city's faction and be listed among its guards.
            if (requestedDefender == null || requestedDefender.FactionId != requestedCity.FactionId
                                         || !requestedCity.Guards.Contains(requestedDefender.Guid))
                return BuildDynamicCityFailure(args, requestedCity, "CampWar_TargetInvalid");

            // The dispatch path passes a team it already fetched, so the attacker team is not
            // loaded a second time.
            var attackerTeam = attackerTeamSnapshot ?? await GetTeamPvpAsync(attacker);
            if (attackerTeam == null) return ResponseUtil.CommonError("Battle_Error");
            var defenderTeam = await GetTeamPvpAsync(requestedDefender);
            if (defenderTeam == null) return ResponseUtil.CommonError("Battle_Error");
            var attackerPower = await GetMemberDisplayPowerAsync(attacker);
            var defenderPower = await GetMemberDisplayPowerAsync(requestedDefender);

            // The awaits above let other requests run, so the stage, truce, city and costs are all
            // checked again from here on.
            if (!CanBattle()) return ResponseUtil.CommonError("CampWar_NotInBattle");
            var truceError = CheckTruce();
            if (truceError != null) return truceError;
            // The city is read again by id because its owner or guards may have changed during the
            // awaits.
            var city = self.Data.Cities.GetCity(requestedCity.Id);
            var attackError = GetCampWarAttackError(args, attacker, commander, city,
                isDispatch, dispatchTargetOnline,
                out attackTokenCost, out moveTokenCost, out quickMarchCost, out now);
            if (attackError != null) return attackError;
            // The guards may have left during the awaits. A dispatch then fails, and a normal
            // attack falls back to an immediate attack with isDispatch false.
            if (!HasRealGuards(city))
            {
                if (isDispatch) return BuildDynamicCityFailure(args, city, "CampWar_TargetInvalid");
                return ExecuteCampWarImmediateAttack(args, attacker, city, false,
                    attackTokenCost, moveTokenCost, quickMarchCost, now);
            }
            // The defender may have moved out or the city may have changed faction since the first
            // check.
            if (requestedDefender.FactionId != city.FactionId
                || !city.Guards.Contains(requestedDefender.Guid))
                return BuildDynamicCityFailure(args, city, "CampWar_TargetInvalid");
            // The defender is already tied to another battle reservation.
            if (IsMemberInBattle(requestedDefender)) return ResponseUtil.CommonError("Battle_Exists_Other");
            int[] cityBuffIds;
            if (!TryGetCityBattleBuffIds(city, out cityBuffIds))
                return ResponseUtil.CommonError("CampWar_ConfigError");

            // The map version is captured before the dispatch move below, so the reservation
            // records the version from before any change made by this request.
            var requestedMapVersion = self.MapVersion;
            var attackerOldCityId = attacker.CityId;
            // When the start city is not a base city, the dispatched member is first placed there.
            // That costs moveTokenCost, and the member gets a self patch. Move cost is then set to
            // zero for the reservation, so the only move charge on this path is the one taken
            // here.
            if (isDispatch)
            {
                var startCity = self.Data.Cities.GetCity(args.QueryInt("startCity"));
                if (!CampWarCityConfig.IsBaseCity(startCity.Id))
                {
                    ConsumeMoveToken(attacker, moveTokenCost);
                    PlaceDispatchMember(attacker, startCity);
                    PushMemberActionResult(attacker,
                        BuildSelfPatch(attacker, true, false, moveTokenCost > 0), 0, moveTokenCost);
                }
                // This is the member's city after any placement, or the unchanged city when the
                // start was a base city.
                attackerOldCityId = attacker.CityId;
                moveTokenCost = 0;
            }
            // The reservation stores everything needed to settle the fight later: both guids, all
            // costs, the map version, the attacker's previous city, and both displayed powers.
            var reservation = new AreaCampWarBattleReservation
            {
                Id = IdGenerater.GenerateId(), CityId = city.Id, CityFactionId = city.FactionId,
                BaseMapVersion = requestedMapVersion, AttackerOldCityId = attackerOldCityId,
                AttackerGuid = attacker.Guid, DefenderGuid = requestedDefender.Guid,
                IsDispatch = isDispatch, AttackTokenCost = attackTokenCost,
                MoveTokenCost = moveTokenCost, QuickMarchCost = quickMarchCost,
                AttackerPower = attackerPower, DefenderPower = defenderPower,
                ExpireTime = now + 60,
            };
            // Registering under both guids lets a lookup from either side find the battle. Entries
            // in Battles are also what OnSettlementBegin waits on.
            self.Battles[reservation.Id] = reservation;
            self.BattleIdByMember[attacker.Guid] = reservation.Id;
            self.BattleIdByMember[requestedDefender.Guid] = reservation.Id;
            // If the battle is never confirmed, the timer calls OnBattleReservationTimeout with
            // this reservation id after 60000 ms.
            reservation.TimeoutTimerId = TimerComponent.Instance.Delay(
                60000L,
                () => OnBattleReservationTimeout(reservation.Id));
            // A failed battle run returns the log's error unchanged.
            var logDb = await RunCampWarBattleAsync(reservation.Id, attackerTeam, defenderTeam, cityBuffIds);
            if (!ErrType.IsSuccess(logDb)) return logDb;
            // Confirmation gets the win flag and the damage read from the battle log. On success
            // the log itself is attached to the response as "battleLog".
            var attackResult = await ConfirmCampWarBattleAsync(
                reservation.Id, logDb.QueryBoolean("iswin"), GetBattleDamage(logDb));
            if (ErrType.IsSuccess(attackResult)) attackResult.Set("battleLog", logDb);
            return attackResult;
        }
        /// <summary>
        /// A member attacks a city on their own, with no commander and no dispatch. The city id
        /// comes from "city", and an optional enemy guid from "enemy".
        /// </summary>
        [ServerCommand(10509)]
        public async ETTask<DData> G2AS_AREA_CAMPWAR_ATTACK(DData args)
        {
            if (!CanBattle()) return ResponseUtil.CommonError("CampWar_NotInBattle");
            var truceError = CheckTruce();
            if (truceError != null) return truceError;
            // Tokens are brought up to the current time before costs are checked, so tokens
            // recovered since the last tick count toward this attack.
            RecoverTokens(DateMgr.Game.Now);
            var attacker = GetMember(args);
            var requestedCity = self.Data.Cities.GetCity(args.QueryInt("city"));
            if (requestedCity == null) return ResponseUtil.CommonError("CampWar_CityInvalid");
            var attackError = GetCampWarAttackError(args, attacker, null, requestedCity, false, false,
                out var attackTokenCost, out var moveTokenCost, out var quickMarchCost, out var now);
            if (attackError != null) return attackError;
            return await ExecuteCampWarAttackAsync(args, attacker, null, requestedCity, false,
                attackTokenCost, moveTokenCost, quickMarchCost, now);
        }

        /// <summary>
        /// Sets whether this member accepts dispatch orders. Each field keeps its current value
        /// when its argument is absent. Online dispatch can only be on while dispatch is allowed;
        /// for example, allow=false with online=true stores false for both.
        /// </summary>
        [ServerCommand(10512)]
        public async ETTask<DData> G2AS_AREA_CAMPWAR_SET_DISPATCH_OPTIONS(DData args)
        {
            var openingError = CheckOpening();
            if (openingError != null) return openingError;
            var leader = GetMember(args);
            if (!IsAssigned(leader)) return ResponseUtil.CommonError("CampWar_NotAssigned");
            leader.AllowDispatch = args.QueryBoolean("allow", leader.AllowDispatch);
            leader.AllowOnlineDispatch = leader.AllowDispatch
                                         && args.QueryBoolean("online", leader.AllowOnlineDispatch);
            return new DData("allow", leader.AllowDispatch, "online", leader.AllowOnlineDispatch);
        }

        /// <summary>
        /// Lists faction members the leader could dispatch from "startCity" to "city". The first
        /// pass filters every faction member except the leader, treating each as offline. After
        /// online status is resolved by an await, the stage, truce, permission and route are
        /// checked again. The second pass then re-filters each entry with its real online flag,
        /// fills in current token counts, and keeps at most 100.
        /// </summary>
        [ServerCommand(10513)]
        public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_DISPATCH_LIST(DData args)
        {
            var stageError = CheckBattleStage();
            if (stageError != null) return stageError;
            var truceError = CheckTruce();
            if (truceError != null) return truceError;
            var leader = GetMember(args);
            if (!HasCommandPermission(leader))
                return ResponseUtil.CommonError("CampWar_NoPermission");
            RecoverTokens(DateMgr.Game.Now);
            var city = self.Data.Cities.GetCity(args.QueryInt("city"));
            if (city == null) return ResponseUtil.CommonError("CampWar_CityInvalid");
            var error = GetDispatchContext(leader, args.QueryInt("startCity"), city, out var route, out var identity);
            if (error != null) return ResponseUtil.CommonError(error);
            var candidates = self.Data.Members.GetFactionMembers(leader.FactionId);
            const int limit = 100;
            // Only the starting capacity is capped here; the first pass can collect more than 100
            // entries, and the cap is applied in the second pass.
            var members = new List<CampWarDispatchMemberData>(Math.Min(candidates.Count, limit));
            foreach (var member in candidates)
            {
                if (member.Guid == leader.Guid) continue;
                if (GetDispatchMemberError(leader, member, false, city, route, identity) != null) continue;
                members.Add(BuildDispatchMember(member));
            }
            var onlineGuids = await ResolveDispatchMemberFiguresAsync(members);
            stageError = CheckBattleStage() ?? CheckTruce();
            if (stageError != null) return stageError;
            if (!HasCommandPermission(leader)) return ResponseUtil.CommonError("CampWar_NoPermission");
            error = GetDispatchContext(leader, args.QueryInt("startCity"), city, out route, out identity);
            if (error != null) return ResponseUtil.CommonError(error);
            var activeCount = 0;
            // The list is compacted in place, with activeCount as the write index. For example,
            // with 5 entries where entries 1 and 3 fail, slots 0 to 2 end up holding entries 0, 2
            // and 4, and RemoveRange trims the last 2.
            for (var i = 0; i < members.Count; i++)
            {
                var dispatchMember = members[i];
                // The member may have been removed during the await; a missing member is skipped.
                var member = self.Data.Members.GetMember(dispatchMember.ActorId.UID());
                if (member == null
                    || GetDispatchMemberError(leader, member, onlineGuids.Contains(dispatchMember.ActorId), city, route, identity) != null)
                    continue;
                dispatchMember.AttackToken = member.TotalAttackToken;
                dispatchMember.MoveToken = member.TotalMoveToken;
                members[activeCount++] = dispatchMember;
                // The loop stops once 100 members are kept, and later entries are dropped by the
                // trim below.
                if (activeCount >= limit) break;
            }
            if (activeCount < members.Count) members.RemoveRange(activeCount, members.Count - activeCount);
            return new DData("members", members);
        }

        /// <summary>
        /// A leader orders a faction member into a city. A route other than 2 is a move; route 2 is
        /// an attack carried out by the target with the leader as commander. Online status, and the
        /// attacker team for enemy cities, are loaded by awaits. Leader, target and city are then
        /// read again by their saved ids and validated once more.
        /// </summary>
        [ServerCommand(10514)]
        public async ETTask<DData> G2AS_AREA_CAMPWAR_DISPATCH(DData args)
        {
            var stageError = CheckBattleStage();
            if (stageError != null) return stageError;
            var truceError = CheckTruce();
            if (truceError != null) return truceError;
            var leader = GetMember(args);
            var target = self.Data.Members.GetMember(args.QueryLong("target").UID());
            var requested = self.Data.Cities.GetCity(args.QueryInt("city"));
            if (!HasCommandPermission(leader))
                return ResponseUtil.CommonError("CampWar_NoPermission");
            RecoverTokens(DateMgr.Game.Now);
            if (target == null || target.FactionId != leader.FactionId || target.Guid == leader.Guid)
                return ResponseUtil.CommonError("CampWar_TargetInvalid");
            if (requested == null) return ResponseUtil.CommonError("CampWar_CityInvalid");
            var leaderGuid = leader.Guid;
            var targetGuid = target.Guid;
            var cityId = requested.Id;
            var requestedFactionId = requested.FactionId;
            // A single hall entry is built only so ResolveHallMemberFiguresAsync can report
            // whether the target is online.
            var onlineSnapshot = new List<CampWarHallMemberData> { BuildHallMember(target, 0) };
            // The team is fetched only when the city belonged to another faction at request time.
            // The task starts before the figure await, so both loads overlap.
            var attackerTeamTask = requested.FactionId != leader.FactionId
                ? GetTeamPvpAsync(target) : null;
            await ResolveHallMemberFiguresAsync(onlineSnapshot);
            var dispatchAttackerTeam = attackerTeamTask == null ? null : await attackerTeamTask;
            var dispatchTargetOnline = onlineSnapshot[0].IsOnline;
            // Members and the city are fetched again by id because the awaits allow them to be
            // replaced or removed.
            leader = self.Data.Members.GetMember(leaderGuid);
            target = self.Data.Members.GetMember(targetGuid);
            requested = self.Data.Cities.GetCity(cityId);
            if (!HasCommandPermission(leader))
                return ResponseUtil.CommonError("CampWar_NoPermission");
            if (target == null || target.FactionId != leader.FactionId || target.Guid == leader.Guid)
                return ResponseUtil.CommonError("CampWar_TargetInvalid");
            if (requested == null) return ResponseUtil.CommonError("CampWar_CityInvalid");
            stageError = CheckBattleStage() ?? CheckTruce();
            if (stageError != null) return stageError;
            // The city changed owner while this request was waiting.
            if (requested.FactionId != requestedFactionId)
                return BuildDynamicCityFailure(args, requested, "CampWar_CityExpired");
            var error = GetDispatchMemberError(leader, target, dispatchTargetOnline,
                args.QueryInt("startCity"), requested, out var route, out var identity);
            // These three errors are returned through BuildDynamicCityFailure with the current
            // city; all other errors are returned as plain errors.
            if (error != null)
                return error is "CampWar_CannotMove" or "CampWar_CannotAttack" or "CampWar_GuardFull"
                    ? BuildDynamicCityFailure(args, requested, error)
                    : ResponseUtil.CommonError(error);
            // Move path: it costs 1 move token when the target city is in battle and 0 otherwise.
            // The token is taken from the target, not the leader.
            if (route != 2)
            {
                var moveTokenCost = IsCityInBattle(requested, DateMgr.Game.Now) ? 1 : 0;
                if (target.TotalMoveToken < moveTokenCost)
                    return ResponseUtil.CommonError("CampWar_MoveTokenLack");
                var requestedMapVersion = self.MapVersion;
                var targetOldCityId = target.CityId;
                ConsumeMoveToken(target, moveTokenCost);
                SetMemberCity(target, requested, 1);
                PushMemberActionResult(target,
                    BuildSelfPatch(target, true, false, moveTokenCost > 0), 0, moveTokenCost);
                // The leader receives a map patch from the version before the move, covering the
                // target's old and new city.
                return new DData("mapPatch", BuildOperationMapPatch(requestedMapVersion,
                    targetOldCityId, requested.Id));
            }
            // The team snapshot is null when the city was friendly at request time, so an attack
            // found here after the re-check fails.
            if (dispatchAttackerTeam == null) return ResponseUtil.CommonError("Battle_Error");
            var now = DateMgr.Game.Now;
            // This dispatch move cost is passed in the moveTokenCost position, with an attack cost
            // of 1 and a quick march cost of 0. For guarded cities, ExecuteCampWarAttackAsync
            // recomputes all of them.
            var quickMarchCost = GetDispatchMoveTokenCost(identity, now);
            var result = await ExecuteCampWarAttackAsync(args, target, leader, requested, true,
                1, quickMarchCost, 0,
                now, dispatchTargetOnline, dispatchAttackerTeam);
            // The leader's response drops the target's selfPatch and keeps only the Win and Lose
            // flags of the stat. The attacker team is added when the stat is neutral.
            if (ErrType.IsSuccess(result))
            {
                var stat = result.Query<CampWarAttackResultData>("stat");
                result.Remove("selfPatch");
                result.Set("stat", new CampWarAttackResultData
                {
                    Flags = stat.Flags & (CampWarAttackResultFlag.Win | CampWarAttackResultFlag.Lose),
                });
                if (stat.IsNeutral) result.Set("team", dispatchAttackerTeam);
            }
            return result;
        }

        /// <summary>
        /// Exposes the service instance resolved in OnInitialized.
        /// </summary>
        public override IPlayService Provider => self;

        /// <summary>
        /// The service is looked up, or created, in the area play service component under this
        /// proxy's Id.
        /// </summary>
        protected override void OnInitialized()
        {
            self = PlayServiceSystem.GetOrNewService<AreaCampWarService>(SingleComponent<AreaPlayServiceComponent>.Instance, Id);
        }

        /// <summary>
        /// The existing timer is rebound to this proxy's OnTimer, then runtime timers are stopped
        /// and restarted.
        /// </summary>
        public override void Reload()
        {
            self.Timer?.SetHandler(OnTimer);
            StopRuntimeTimers();
            RecoverRuntimeTimers();
        }

        /// <summary>
        /// An in-progress season stored in the profile takes priority. Otherwise the timer is
        /// rebuilt from the currently opening theme handler, if there is one.
        /// </summary>
        public override void Start()
        {
            if (RecoverTimerFromProfile()) return;
            RecoverTimerFromThemeHandler();
        }

        public override async ETTask LoadAsync()
        {
            self.Data = await GameplayDomain.Create<AreaCampWar>(Id);
        }

        /// <summary>
        /// Timers and runtime state are released; Data is not cleared.
        /// </summary>
        public override async ETTask UnloadAsync()
        {
            StopRuntimeTimers();
            self.Timer?.Dispose();
            self.Timer = null;
            self.ClearRuntime();
        }

        /// <summary>
        /// GM 重置玩法
        /// </summary>
        public override async ETTask ResetAsync()
        {
            // The old version is read before Profile.Clear because the drops below are keyed by
            // it. A version of 0 or less means no season was set up, so nothing is dropped. After
            // all data is cleared, the entry notice is pushed and the timer is rebuilt from the
            // theme handler.
            var oldVersion = self.Data.Profile.Version;
            this.Trace($"GM 重置余烬纷争玩法数据，服务实例:{this.Id}，赛季版本:{oldVersion}");
            StopRuntimeTimers();
            self.Timer?.Dispose();
            self.Timer = null;
            self.ClearRuntime();
            ClearFactionChats();
            if (oldVersion > 0)
            {
                await DropAsync(2061, oldVersion);
                await DropAsync(2062, oldVersion);
                await DropAsync(2063, oldVersion);
                await DropAsync(2064, oldVersion);
            }

            self.Data.Profile.Clear();
            self.Data.Factions.Clear();
            self.Data.Cities.Clear();
            self.Data.Members.Clear();
            self.Data.FactionNews.Clear();
            self.Data.FactionOrders.Clear();
            self.Data.AuctionLots.Clear();
            self.Data.AuctionPlayers.Clear();
            PushEntryNotice();
            RecoverTimerFromThemeHandler();
        }

        public void OnStart(IAreaThemeHandler handler)
        {
            RecoverTimerFromTheme(handler);
        }

        public void OnReload(IAreaThemeHandler handler)
        {
        }

        /// <summary>
        /// A positive version with a state below 17 means a season is still running. Version holds
        /// the season start time, so the timer is rebuilt from it and the stored EndTime. Returns
        /// false when there is nothing to resume.
        /// </summary>
        bool RecoverTimerFromProfile()
        {
            var profile = self.Data.Profile;
            if (profile.Version <= 0 || profile.State >= 17) return false;
            EnsureTimer(profile.Version, profile.EndTime);
            RecoverRuntimeTimers();
            return true;
        }

        void RecoverTimerFromThemeHandler()
        {
            // With no opening handler, no timer is created.
            var handler = SingleComponent<AreaThemeComponent>.Instance.GetOpeningHandler<ATheme_CampWar>();
            if (handler != null) RecoverTimerFromTheme(handler);
        }

        void RecoverTimerFromTheme(IAreaThemeHandler handler)
        {
            // Data is null until LoadAsync has run.
            if (self.Data == null) return;
            var startTime = handler.StartTime;
            var endTime = handler.EndTime;
            EnsureTimer(startTime, endTime);
            RecoverRuntimeTimers();
        }

        /// <summary>
        /// A timer with the same start and end is kept, so its progress is preserved, and only its
        /// handler is rebound. Any other window gets a new timer through CreateTimer.
        /// </summary>
        void EnsureTimer(long startTime, long endTime)
        {
            if (self.Timer != null
                && self.Timer.StartTime == startTime
                && self.Timer.EndTime == endTime)
            {
                self.Timer.SetHandler(OnTimer);
                return;
            }
            // Only a trace of the configured and stored versions; an unset version is written as
            // its placeholder text.
            if (self.Data.Profile.Version != startTime)
            {
                var configuredVersion = DateMgr.Game.GetTimeDesc(startTime, "yyyyMMddHHmmss");
                var currentVersion = self.Data.Profile.Version > 0
                    ? DateMgr.Game.GetTimeDesc(self.Data.Profile.Version, "yyyyMMddHHmmss")
                    : "未初始化";
                Trace($"从主题重载余烬纷争数据，配置版本{configuredVersion}，当前版本{currentVersion}");
            }
            CreateTimer(startTime, endTime);
        }

        public void OnStop(IAreaThemeHandler handler)
        {
        }

        public void OnReset(IAreaThemeHandler handler)
        {
            // The reset runs as a coroutine; OnReset returns without waiting for it.
            ResetAsync().Coroutine();
        }

        /// <summary>
        /// 创建时间流程
        /// </summary>
        public void CreateTimer(long startTime, long endTime)
        {
            // The timer resumes from the stored state only when the profile's version equals this
            // start time, and otherwise starts from state 0. For example, a version equal to
            // startTime with State 6 starts at 6; a different version starts at 0.
            self.Timer?.Dispose();
            self.Timer = AreaCampWarConfig.CreateTimer(startTime, endTime);
            var state = self.Data.Profile.Version == startTime ? self.Data.Profile.State : 0;
            self.Timer.SetHandler(OnTimer).Start(startTime, state);
        }

        /// <summary>
        /// The stage handler runs, and is awaited where it is async, before its state is written to
        /// the profile. A crash during a handler therefore leaves the previous state stored. States
        /// without a case are still stored.
        /// </summary>
        async ETTask OnTimer(ChainTimer timer)
        {
            var state = timer.State;
            switch (state)
            {
                // 报名阶段
                case 1:
                    OnRegisterBegin(timer);
                    break;
                // 分配阵营阶段
                case 2:
                    await OnAssignBegin(timer);
                    break;
                // 选举报名阶段
                case 3:
                    OnCandidacyBegin(timer);
                    break;
                // 选举投票阶段
                case 4:
                    OnVoteBegin(timer);
                    break;
                // 计票阶段
                case 5:
                    await OnTallyBegin(timer);
                    break;
                // 征战阶段
                case 6:
                    OnRunningBegin(timer);
                    break;
                // 结算阶段
                case 7:
                    await OnSettlementBegin(timer);
                    break;
                // 拍卖前置阶段
                case 8:
                    OnAuctionBegin(timer);
                    break;
                // 阵营拍卖预告
                case 9:
                    OnAuctionFactionPrepareBegin(timer);
                    break;
                // 阵营拍卖报价
                case 10:
                    OnAuctionFactionBiddingBegin(timer);
                    break;
                // 阵营拍卖发奖
                case 11:
                    await OnAuctionFactionResultBegin(timer);
                    break;
                // 全服拍卖预告
                case 12:
                    OnAuctionWorldPrepareBegin(timer);
                    break;
                // 全服拍卖报价
                case 13:
                    OnAuctionWorldBiddingBegin(timer);
                    break;
                // 全服拍卖发奖
                case 14:
                    await OnAuctionWorldResultBegin(timer);
                    break;
                // 公示阶段
                case 15:
                    OnPublicityBegin(timer);
                    break;
                // 补偿阶段
                case 16:
                    await OnCompensationBegin(timer);
                    break;
                // 结束阶段
                case 17:
                    OnFinishBegin(timer);
                    break;
            }
            self.Data.Profile.State = state;
        }

        /// <summary>
        /// A matching version means this season was already set up, for example on a restart, so
        /// its data is kept. Otherwise all season data is wiped, and the version becomes the
        /// timer's start time.
        /// </summary>
        void OnRegisterBegin(ChainTimer timer)
        {
            if (self.Data.Profile.Version == timer.StartTime) return;
            Trace("开始新赛季");
            StopRuntimeTimers();
            var data = self.Data;
            data.Factions.Clear();
            data.Cities.Clear();
            data.Members.Clear();
            data.FactionNews.Clear();
            data.FactionOrders.Clear();
            data.AuctionLots.Clear();
            data.AuctionPlayers.Clear();
            ClearLogRecordServer("p28", true);
            self.ClearRuntime();
            data.Profile.Clear();
            // 周期版本使用赛季开始时间
            data.Profile.Version = timer.StartTime;
            data.Profile.State = timer.State;
            data.Profile.EndTime = timer.EndTime;
        }

        /// <summary>
        /// The order matters: factions and their ranks come first, then cities, then fresh member
        /// power. AssignFactions sorts by that power, and the map and the dists are updated from
        /// the result.
        /// </summary>
        async ETTask OnAssignBegin(ChainTimer timer)
        {
            Trace("进入阵营分配阶段");
            ClearFactionChats();
            if (!self.Data.IsActive)
            {
                Trace("本期余烬纷争无人报名，跳过阵营分配");
                return;
            }
            InitializeFactions();
            await UpdateFactionRankAsync();
            InitializeCities();
            await RefreshAssignMemberProfilesAsync();
            AssignFactions();
            TouchMap();
            await SyncAssignedMembersAsync();
        }

        /// <summary>
        /// Lookup errors are logged and not rethrown, so assignment continues with the profiles
        /// already stored.
        /// </summary>
        async ETTask RefreshAssignMemberProfilesAsync()
        {
            if (!self.Data.IsActive) return;
            var guids = self.Data.Members.Keys;
            try
            {
                await Api.Figure.ResolveLatestAsync(guids, ApplyAssignMemberProfile, self.Data.Members);
            }
            catch (Exception e)
            {
                Log.Error($"余烬纷争阵营分配刷新成员快照异常，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
            }
        }

        /// <summary>
        /// Adapter for the callback shape of ResolveLatestAsync; it finds the member by guid in the
        /// passed container.
        /// </summary>
        static void ApplyAssignMemberProfile(
            AreaCampWarMemberContainer members,
            string guid,
            DData figure)
        {
            ApplyAssignMemberProfile(members.GetMember(guid), figure);
        }

        /// <summary>
        /// Copies the figure's fields for name, level, icon, frame and power onto the member.
        /// </summary>
        static void ApplyAssignMemberProfile(AreaCampWarMember member, DData figure)
        {
            member.Name = figure.QueryString("n");
            member.Level = figure.QueryInt("lv");
            member.Icon = figure.QueryInt("ic");
            member.Frame = figure.QueryInt("hf");
            member.Power = figure.QueryLong("mpw");
        }

        /// <summary>
        /// Members are sorted by power, highest first, with guid breaking ties. They are then dealt
        /// to factions 1 to 4 in a snake order, whose faction order is shuffled with a seed from
        /// the season version, so the same season always gets the same deal. For example, with
        /// order [3,1,4,2], ranks 0 to 3 go to 3,1,4,2 and ranks 4 to 7 go to 2,4,1,3. No is a
        /// 1-based count within each faction, and factionNos is indexed by faction id, so slot 0 is
        /// unused.
        /// </summary>
        void AssignFactions()
        {
            var members = self.Data.Members.Values.Cast<AreaCampWarMember>()
                .OrderByDescending(member => member.Power).ThenBy(member => member.Guid).ToList();
            if (members.Count <= 0) return;
            var factionOrder = new int[4];
            for (var i = 0; i < factionOrder.Length; i++) factionOrder[i] = i + 1;
            using (var random = RandomX.Get(self.Data.Profile.Version)) random.Disorder(factionOrder);
            var factionNos = new int[5];
            for (var i = 0; i < members.Count; i++)
            {
                var member = members[i];
                var row = i / 4;
                var column = i % 4;
                var snakeIndex = row % 2 == 0 ? column : 4 - column - 1;
                var factionId = factionOrder[snakeIndex];
                member.FactionId = factionId;
                member.No = ++factionNos[factionId];
            }
            // Called after every member has a new FactionId and No.
            self.Data.RefreshCache();
        }

        /// <summary>
        /// One batch request is sent for each faction and dist pair, and all of them run together.
        /// </summary>
        async ETTask SyncAssignedMembersAsync()
        {
            using (var task = MultiTask.Create())
            {
                // 分配阵营后把成员阵营批量同步到各区服
                foreach (var distPair in self.Data.Members.FactionDistMemberGuids)
                {
                    foreach (var factionPair in distPair.Value)
                    {
                        // The inner key is passed as the dist id and the outer key as the faction
                        // id.
                        task.Add(SyncAssignedMembersBatchToDistAsync(
                            factionPair.Key, distPair.Key, factionPair.Value));
                    }
                }
                await task.Run();
            }
        }

        async ETTask SyncAssignedMembersBatchToDistAsync(int distId, int factionId, List<string> guids)
        {
            var req = new DData(2);
            req.Set("list", guids);
            req.Set("data", new DData("version", self.Data.Profile.Version, "faction", factionId));
            // A failed batch is logged and not retried; the other batches are not affected.
            var result = await SendDist(distId, 10552, req);
            if (!ErrType.IsSuccess(result))
            {
                Log.Error($"余烬纷争阵营分配批量同步失败，区服:{distId}，阵营:{factionId}，结果:{result}");
            }
            return;
        }

        void OnCandidacyBegin(ChainTimer timer)
        {
            Trace("进入选举报名阶段");
        }

        void OnVoteBegin(ChainTimer timer)
        {
            Trace("进入选举投票阶段");
            // Candidates are set up as voting opens.
            InitializeCandidates();
        }

        async ETTask OnTallyBegin(ChainTimer timer)
        {
            Trace("进入计票阶段");
            if (!self.Data.IsActive) return;
            // Leaders are elected before losing candidates are refunded.
            await ElectLeadersAsync();
            RefundFailedCandidates();
        }

        void OnRunningBegin(ChainTimer timer)
        {
            Trace("进入征战阶段");
            if (!self.Data.IsActive) return;
            // Token recovery and income clocks all start at the stage's node time, so the first
            // recovery and income are counted from the start of the campaign.
            var now = timer.GetNodeTime();
            var profile = self.Data.Profile;
            profile.LastAttackTokenRecoverTime = now;
            profile.LastMoveTokenRecoverTime = now;
            profile.LastIncomeSettleTime = now;
            StartRuntimeTimers();
        }

        async ETTask OnSettlementBegin(ChainTimer timer)
        {
            Trace("进入结算阶段");
            // Runtime timers stop before anything else, so no tokens or income accrue while
            // settlement waits.
            StopRuntimeTimers();
            if (!self.Data.IsActive) return;
            // 等待进行中的战斗全部结束后再结算
            while (self.Battles.Count > 0)
            {
                await TimerComponent.Instance.WaitAsync(100);
            }
            var settlementTime = timer.GetNodeTime();
            // Income is settled up to the stage's node time before ranks, rewards and compensation
            // are computed.
            SettleIncome(settlementTime, true);
            await UpdateFactionRankAsync();
            await BalanceRankRewardsAsync(settlementTime);
            CompensateUnclaimedIncome(settlementTime);
        }

        void OnPublicityBegin(ChainTimer timer)
        {
            Trace("进入公示阶段");
        }

        /// <summary>
        /// The profile is kept, so its version stays and its state becomes 17 after this returns.
        /// RecoverTimerFromProfile treats that as a season with nothing to resume.
        /// </summary>
        void OnFinishBegin(ChainTimer timer)
        {
            Trace("赛季结束");
            StopRuntimeTimers();
            ClearAuctionData();
            ClearFactionChats();
            self.Data.Factions.Clear();
            self.Data.Cities.Clear();
            self.Data.Members.Clear();
            self.Data.FactionNews.Clear();
            self.Data.FactionOrders.Clear();
            self.ClearRuntime();
            PushEntryNotice();
        }

        /// <summary>
        /// Sends a clear-chat notice to every dist.
        /// </summary>
        void ClearFactionChats()
        {
            // 通知各区服清空阵营聊天记录
            PostDists(10557, DData.Empty);
        }

        /// <summary>
        /// Creates factions 1 to 4 with empty deputy, candidate and vote lists.
        /// </summary>
        void InitializeFactions()
        {
            for (var i = 1; i <= 4; i++)
            {
                var faction = self.Data.Factions.NewFaction(i);
                faction.Deputies = Array.Empty<string>();
                faction.Candidates = new List<string>();
                faction.CandidateVotes = new List<int>();
            }
        }

        /// <summary>
        /// Every configured city is created. Base cities start owned by their configured faction,
        /// and other cities keep their default faction.
        /// </summary>
        void InitializeCities()
        {
            foreach (var cityId in CampWarCityConfig.GetCityIds())
            {
                var city = self.Data.Cities.NewCity(cityId);
                var baseCityFaction = CampWarCityConfig.GetBaseCityFactionId(cityId);
                if (baseCityFaction > 0) city.FactionId = baseCityFaction;
            }
        }
    }
}
