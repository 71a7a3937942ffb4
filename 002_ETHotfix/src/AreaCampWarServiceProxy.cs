/*
 * Serves part of a camp-war area service: client requests for auction records, auction refunds and
 * guard dividends; a daily timer that moves temporarily stationed members into free guard slots;
 * checks for dispatching members and for attacks; and the lifecycle of guard-battle reservations
 * and of attacks resolved without a battle. All of it reads and writes state on self: Data for
 * persistent profile, member, city and faction records; Battles and BattleIdByMember for
 * reservations in flight; and the Timer state. A guard battle is expected to run
 * RunCampWarBattleAsync and then ConfirmCampWarBattleAsync. The reservation is dropped on battle
 * failure, on invalid state, or in the confirm step's finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
	public partial class AreaCampWarServiceProxy : AreaPlayServiceProxy, IAreaThemeController
	{
		#region 客户端请求

		/**
		 * <summary>查询拍卖账</summary>
		 */
		[ServerCommand(10531)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_AUCTION_RECORDS(DData args)
		{
			// Members who never joined the auction get only the auctioning flag; anyone with an
			// auction record gets the mapped record data.
			string guid = RadixHelper.UID(args.QueryLong("me"));
			var player = self.Data.AuctionPlayers.GetPlayer(guid);
			// A missing timer counts as state 0, and the state decides whether the auction is
			// open.
			bool auctioning = CampWarState.IsAuctionTime(self.Timer?.State ?? 0);
			return player == null ? new DData("auctioning", auctioning) : MapAuctionPlayerData(player, auctioning);
		}

		/**
		 * <summary>领取竞拍押金退款</summary>
		 */
		[ServerCommand(10532)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_CLAIM_AUCTION_REFUND(DData args)
		{
			// Awaiting a completed task gives the async method an await; it finishes
			// synchronously.
			await ETTask.CompletedTask;
			int state = self.Timer?.State ?? 0;
			if (!CampWarState.CanClaimAuctionRefund(state)) return ResponseUtil.CommonError("CampWar_AuctionNotOpen");
			string guid = RadixHelper.UID(args.QueryLong("me"));
			var player = self.Data.AuctionPlayers.GetPlayer(guid);
			// A missing auction record and a zero or negative refund both return the same error,
			// so a second claim after a successful one is rejected here.
			if (player == null || player.RefundAmount <= 0) return ResponseUtil.CommonError("CampWar_AuctionNoRefund");
			long amount = player.ClaimRefund();
			// The returned version is read after ClaimRefund, so it reflects the claim just made.
			return new DData("amount", amount, "version", player.RefundVersion);
		}

		/**
		 * <summary>领取竞拍守卫分红</summary>
		 */
		[ServerCommand(10533)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_CLAIM_AUCTION_DIVIDEND(DData args)
		{
			await ETTask.CompletedTask;
			int state = self.Timer?.State ?? 0;
			if (!CampWarState.CanClaimAuctionDividend(state)) return ResponseUtil.CommonError("CampWar_AuctionNotOpen");
			var member = GetMember(args);
			var faction = member == null ? null : self.Data.Factions.GetFaction(member.FactionId);
			if (faction == null) return ResponseUtil.CommonError("CampWar_AuctionNoDividend");
			// The dividend is a running total, and only the part not yet claimed is paid out.
			long totalDividend = CalculateAuctionDividend(faction, member);
			if (member.ClaimedAuctionDividend >= totalDividend) return ResponseUtil.CommonError("CampWar_AuctionNoDividend");
			// Example: total 500 with 300 already claimed pays 200 and stores 500, so claiming
			// again fails until the total grows.
			long amount = totalDividend - member.ClaimedAuctionDividend;
			member.ClaimedAuctionDividend = totalDividend;
			return new DData("amount", amount);
		}
		#endregion

		#region Server Internal

		/// <summary>
		/// Day start plus 36000 seconds, which is ten hours into the game day.
		/// </summary>
		private static long GetDailyAutoGuardTime(long time) => DateMgr.Game.GetDayStartTime(time) + 10 * 3600;

		/// <summary>
		/// Arms at most one pending timer; the stored id blocks a second schedule.
		/// </summary>
		private void ScheduleDailyAutoGuardTimer(long now)
		{
			if (self.DailyAutoGuardTimerId != 0L) return;
			long targetTime = GetDailyAutoGuardTime(now);
			// If today's slot is now or already past, the next day's slot is used. Example: at
			// 11:00 the target becomes tomorrow 10:00.
			if (targetTime <= now) targetTime += 86400L;
			// The timer never fires sooner than a full day after the last recorded run, even if
			// the clock moves back.
			targetTime = Math.Max(targetTime, self.Data.Profile.LastDailyAutoGuardTime + 86400L);
			if (!CanScheduleRunningTimer(targetTime)) return;

			self.DailyAutoGuardTimerId = TimerComponent.Instance.Delay(GetTimerDelayMilliseconds(now, targetTime), OnDailyAutoGuardTimer);
		}

		private void OnDailyAutoGuardTimer()
		{
			// The id is cleared first; otherwise the reschedule in finally would return at the
			// pending-timer guard.
			self.DailyAutoGuardTimerId = 0;
			try
			{
				RunDailyAutoGuard(DateMgr.Game.Now);
			}
			catch (Exception exception)
			{
				Log.Error($"余烬纷争每日自动驻防定时器异常，service:{Id}，version:{self.Data.Profile.Version}\n{exception}");
			}
			finally
			{
				// Rescheduling in finally keeps the daily cycle going even when a run throws.
				ScheduleDailyAutoGuardTimer(DateMgr.Game.Now);
			}
		}

		private void RunDailyAutoGuard(long now)
		{
			// Runs only while the war data is active, in battle state, and before the time of
			// state 7.
			if (!self.Data.IsActive || !IsBattleState() || now >= self.Timer.GetStateTime(7)) return;
			long guardTime = GetDailyAutoGuardTime(now);
			// Skips runs before the slot, slots that fall before the state 6 start time, and slots
			// already handled. The last condition stops a repeat run on the same day.
			if (now < guardTime || guardTime < self.Timer.GetStateTime(6) || guardTime <= self.Data.Profile.LastDailyAutoGuardTime) return;

			var promoted = new List<AreaCampWarMember>();
			foreach (var city in self.Data.Cities.Cities.Values) AutoGuardCity(city, now, promoted);
			// The slot is stored only after every city is processed; the patches are pushed
			// afterwards.
			self.Data.Profile.LastDailyAutoGuardTime = guardTime;
			foreach (var member in promoted) PushMemberActionResult(member, BuildSelfPatch(member, true, false, false));
		}

		/// <summary>
		/// Fills free guard slots in one owned, non-base city that is not in battle, taking members
		/// from its temporary stay list in order.
		/// </summary>
		private void AutoGuardCity(AreaCampWarCity city, long now, List<AreaCampWarMember> promoted)
		{
			if (city.FactionId <= 0 || CampWarCityConfig.IsBaseCity(city.Id) || IsCityInBattle(city, now)) return;
			int guardLimit = CampWarCityConfig.GetGuardLimit(city.Id);
			int temporaryIndex = 0;
			// Stops when the guard limit is reached or the list is used up. The index moves on
			// only past entries that cannot be promoted.
			while (city.Guards.Count < guardLimit && temporaryIndex < city.TempStayGuids.Count)
			{
				string guid = city.TempStayGuids[temporaryIndex];
				var member = self.Data.Members.GetMember(guid);
				// Skips members that are gone, belong to another faction or city, are not in
				// location type 2, already guard, or have a reserved battle. Type 2 is the value
				// PlaceDispatchMember uses when a city has no guard slot free.
				if (member == null || member.FactionId != city.FactionId || member.CityId != city.Id
					|| member.LocationType != 2 || city.Guards.Contains(guid) || self.BattleIdByMember.ContainsKey(guid))
				{
					++temporaryIndex;
					continue;
				}
				SetMemberCity(member, city, 1);
				promoted.Add(member);
			}
		}

		/// <summary>
		/// Every dispatch needs AllowDispatch; a target who is online also needs
		/// AllowOnlineDispatch.
		/// </summary>
		private static bool CanDispatchMember(AreaCampWarMember member, bool isOnline) => member.AllowDispatch && (!isOnline || member.AllowOnlineDispatch);

		/// <summary>
		/// A city id of zero or less means the member is at their faction base.
		/// </summary>
		private static bool IsMemberAtBase(AreaCampWarMember member) => member != null && member.CityId <= 0;

		private bool IsMemberInBattle(AreaCampWarMember member) => member != null && self.BattleIdByMember.ContainsKey(member.Guid);

		private bool CanReachFromBase(int factionId, int targetCityId)
		{
			int baseCityId = CampWarCityConfig.GetBaseCityId(factionId);
			return CampWarCityConfig.CanReachFriendlyCity(baseCityId, targetCityId, factionId, this, s_CityFactionResolver);
		}

		/// <summary>
		/// Returns an error key, or null when the dispatch is valid. dispatchType 1 reinforces an
		/// own city, where start must equal target; 2 attacks an enemy neighbour of the start city,
		/// which becomes the landing city.
		/// </summary>
		private string GetDispatchContext(AreaCampWarMember commander, int startCityId, AreaCampWarCity targetCity,
			out int dispatchType, out AreaCampWarCity landingCity, bool requireCapacity = true)
		{
			dispatchType = 0;
			landingCity = null;
			if (commander == null || targetCity == null || CampWarCityConfig.IsBaseCity(targetCity.Id)) return "CampWar_CityInvalid";

			var startCity = self.Data.Cities.GetCity(startCityId);
			// The start city must belong to the commander's faction and link to that faction's
			// base through friendly cities.
			if (startCity == null || startCity.FactionId != commander.FactionId || !CanReachFromBase(commander.FactionId, startCity.Id))
				return "CampWar_CannotMove";

			if (targetCity.FactionId == commander.FactionId)
			{
				if (startCity.Id != targetCity.Id) return "CampWar_CannotMove";
				dispatchType = 1;
				// Passing requireCapacity as false allows reinforcing a city whose guard slots are
				// full.
				if (requireCapacity && !CanGuardCity(targetCity)) return "CampWar_GuardFull";
				return null;
			}

			landingCity = startCity;
			if (!CampWarCityConfig.IsNeighbor(landingCity.Id, targetCity.Id)) return "CampWar_CannotAttack";
			dispatchType = 2;
			return null;
		}

		private string GetDispatchMemberError(AreaCampWarMember commander, AreaCampWarMember member, bool isOnline, int startCityId,
			AreaCampWarCity targetCity, out int dispatchType, out AreaCampWarCity landingCity)
		{
			string contextError = GetDispatchContext(commander, startCityId, targetCity, out dispatchType, out landingCity);
			// Context errors take priority, and member checks run only on a valid context, so
			// dispatchType and landingCity are set.
			return contextError ?? GetDispatchMemberError(commander, member, isOnline, targetCity, dispatchType, landingCity);
		}

		private string GetDispatchMemberError(AreaCampWarMember commander, AreaCampWarMember member, bool isOnline,
			AreaCampWarCity targetCity, int dispatchType, AreaCampWarCity landingCity)
		{
			if (!CanDispatchMember(member, isOnline)) return "CampWar_DispatchDenied";
			if (member.FactionId != commander.FactionId || !IsMemberAtBase(member)) return "CampWar_CannotMove";
			if (IsMemberInBattle(member)) return "Battle_Exists_Other";
			if (dispatchType == 2 && member.TotalAttackToken <= 0) return "CampWar_AttackTokenLack";
			if (dispatchType == 1)
				return IsCityInBattle(targetCity, DateMgr.Game.Now) && member.TotalMoveToken <= 0 ? "CampWar_MoveTokenLack" : null;
			return GetDispatchMoveTokenCost(landingCity, DateMgr.Game.Now) <= member.TotalMoveToken ? null : "CampWar_MoveTokenLack";
		}

		/// <summary>
		/// Costs 1 only when the landing city is not a base, still has guard room, and is in
		/// battle; otherwise 0.
		/// </summary>
		private int GetDispatchMoveTokenCost(AreaCampWarCity landingCity, long now) =>
			!CampWarCityConfig.IsBaseCity(landingCity.Id) && CanGuardCity(landingCity) && IsCityInBattle(landingCity, now) ? 1 : 0;

		private void PlaceDispatchMember(AreaCampWarMember member, AreaCampWarCity landingCity)
		{
			// Landing at a base city leaves the member's city unchanged. Otherwise the member
			// guards when there is room, or stays as type 2.
			if (!CampWarCityConfig.IsBaseCity(landingCity.Id))
				SetMemberCity(member, landingCity, CanGuardCity(landingCity) ? 1 : 2);
		}

		private void PushMemberActionResult(AreaCampWarMember member, CampWarMemberSelfPatchData selfPatch,
			int attackTokenCost = 0, int moveTokenCost = 0, int attackCount = 0, int honor = 0, int occupyDelta = 0)
		{
			// Only positive costs and gains count as a log entry. With no patch and no log,
			// nothing is sent.
			bool hasLog = attackTokenCost > 0 || moveTokenCost > 0 || attackCount > 0 || honor > 0 || occupyDelta > 0;
			if (selfPatch == null && !hasLog) return;
			var message = new DData("guid", member.Guid);
			if (selfPatch != null) message.Set("selfPatch", selfPatch);
			if (hasLog)
			{
				message.Set("version", self.Data.Profile.Version);
				if (attackTokenCost > 0) message.Set("p1", attackTokenCost);
				if (moveTokenCost > 0) message.Set("p2", moveTokenCost);
				if (attackCount > 0) message.Set("p3", attackCount);
				if (honor > 0) message.Set("p4", honor);
				if (occupyDelta > 0) message.Set("p5", occupyDelta);
			}
			// Sent as message 10555 to the member's dist; p1 to p5 hold attack tokens, move
			// tokens, attack count, honor and cities taken.
			PostDist(member.Dist, 10555, message);
		}

		private async ETTask<DData> GetTeamPvpAsync(AreaCampWarMember member)
		{
			var result = member == null ? null : await GetTeamAsync(RadixHelper.UID(member.Guid), TeamType.CampWar);
			// Returns null when there is no member or the response lacks a team.
			return result?.QueryData("team") == null ? null : result;
		}

		private async ETTask<long> GetMemberDisplayPowerAsync(AreaCampWarMember member)
		{
			var result = await Api.Figure.GetAsync(member.Guid);
			// Falls back to the stored Power when the figure lookup fails or has no mpw value.
			return result?.QueryLong("mpw", member.Power) ?? member.Power;
		}

		private static long GetBattleDamage(DData logDb)
		{
			var details = logDb?.QueryData("stat")?.QueryList<DamageInfo>("self");
			// Without a per-unit list, uses checkDamage, raised to at least zero.
			if (details == null) return Math.Max(0L, logDb?.QueryLong("checkDamage") ?? 0L);
			long damage = 0;
			// Adds only positive entries and stops at long.MaxValue instead of overflowing.
			// Example: MaxValue-5 plus 10 gives MaxValue.
			foreach (var detail in details) if (detail != null && detail.Damage > 0) damage = damage > long.MaxValue - detail.Damage ? long.MaxValue : damage + detail.Damage;
			return damage;
		}

		private void RecordPersonalBattle(AreaCampWarMember member, int targetFactionId, int cityId, string targetName, int type)
		{
			Api.LogRecord.Send("p27", member.Guid, type, targetFactionId, cityId, targetName);
		}

		private void RecordBattlefieldOccupy(AreaCampWarMember member, AreaCampWarCity city, int oldFactionId)
		{
			LogRecordServer("p28", oldFactionId, member.FactionId, city.Id, member.Name);
			HornServer(HornType.CampWarOccupy, oldFactionId, city.Id, member.FactionId, member.Name);
		}
		#region 战斗预约

		private void RemoveBattleReservation(AreaCampWarBattleReservation battle)
		{
			if (battle == null) return;
			// The timeout timer is removed even when the battle is no longer registered.
			if (battle.TimeoutTimerId != 0L)
			{
				TimerComponent.Instance.Remove(battle.TimeoutTimerId);
				battle.TimeoutTimerId = 0L;
			}
			// Member index entries are removed only if they still point at this battle id, so a
			// newer reservation by the same member stays in place.
			if (!self.Battles.Remove(battle.Id)) return;
			if (self.BattleIdByMember.TryGetValue(battle.AttackerGuid, out long id) && id == battle.Id) self.BattleIdByMember.Remove(battle.AttackerGuid);
			if (self.BattleIdByMember.TryGetValue(battle.DefenderGuid, out id) && id == battle.Id) self.BattleIdByMember.Remove(battle.DefenderGuid);
		}

		private void CancelBattleReservation(long battleId)
		{
			// Battles under confirmation are left alone, so a late timeout or a failed query
			// cannot tear down a settlement in progress.
			if (!self.Battles.TryGetValue(battleId, out var battle) || battle.IsConfirming) return;
			RemoveBattleReservation(battle);
		}

		private void OnBattleReservationTimeout(long battleId) => CancelBattleReservation(battleId);

		#endregion

		#region 余烬纷争战斗

		/// <summary>
		/// Returns false only when the buff config is invalid. Null, unowned and base cities
		/// succeed with no buffs.
		/// </summary>
		private bool TryGetCityBattleBuffIds(AreaCampWarCity city, out int[] cityBuffIds)
		{
			cityBuffIds = Array.Empty<int>();
			if (city == null || city.FactionId <= 0 || CampWarCityConfig.IsBaseCity(city.Id)) return true;

			var buffConfig = CampWarCityBuffConfigCategory.Instance;
			if (!buffConfig.IsBattleConfigValid) return false;

			// Whether the city counts as surrounded is decided from each neighbour's owning
			// faction, which selects the buff set.
			bool surrounded = CampWarCityBuffRule.IsSurrounded<AreaCampWarCityContainer>(
				city.Id, city.FactionId, self.Data.Cities,
				static (cities, neighborId) => cities.GetCity(neighborId)?.FactionId);
			cityBuffIds = buffConfig.GetBattleBuffIds(surrounded);
			return true;
		}

		private async ETTask<DData> RunCampWarBattleAsync(long battleId, DData attackerTeam, DData defenderTeam, int[] cityBuffIds)
		{
				// The battle id is the random seed, so a battle can be replayed the same way.
				var options = new DData("seed", battleId, "team", attackerTeam, "eteam", defenderTeam);
				if (cityBuffIds.Length > 0) options.Set("cwBuff", cityBuffIds);
				var battleResult = await BattleHelper.QueryBattle(BattleType.CampWar, options);
				// A failed or empty query cancels the reservation and passes the error back, or
				// Battle_Error if there is no response.
				if (battleResult == null || !ErrType.IsSuccess(battleResult))
				{
					CancelBattleReservation(battleId);
					return battleResult ?? ResponseUtil.CommonError("Battle_Error");
				}
				// Returns the battle log when present, or else the whole response.
				return battleResult.QueryData("logDb") ?? battleResult;
		}

		private async ETTask<DData> ConfirmCampWarBattleAsync(long battleId, bool win, long damage)
		{
			if (!self.Battles.TryGetValue(battleId, out var battle)) return ResponseUtil.CommonError("Battle_Data_Expired");
			var attacker = self.Data.Members.GetMember(battle.AttackerGuid);
			var defender = self.Data.Members.GetMember(battle.DefenderGuid);
			var city = self.Data.Cities.GetCity(battle.CityId);
			// Any change since the reservation (a member gone, the city changing hands, or the
			// defender no longer guarding) drops the battle as expired.
			if (attacker == null || defender == null || city == null || city.FactionId != battle.CityFactionId || !city.Guards.Contains(defender.Guid))
			{
				RemoveBattleReservation(battle);
				return ResponseUtil.CommonError("CampWar_CityExpired");
			}
			// Marking the battle as confirming and removing its timeout before any await stops
			// cancellation from removing it during settlement.
			battle.IsConfirming = true;
			if (battle.TimeoutTimerId != 0L)
			{
				TimerComponent.Instance.Remove(battle.TimeoutTimerId);
				battle.TimeoutTimerId = 0L;
			}

			long now = DateMgr.Game.Now;
			// Old stats are kept so that rank refresh can tell which values changed.
			int oldOccupyCount = attacker.OccupyCount;
			int oldKillCount = attacker.KillCount;
			long oldDamage = attacker.Damage;
			ConsumeAttackToken(attacker, battle.AttackTokenCost);
			ConsumeMoveToken(attacker, battle.MoveTokenCost);
			city.LastBattleTime = now;
			AddAttackCount(attacker, now);
			damage = Math.Max(0L, damage);
			attacker.Damage = attacker.Damage > long.MaxValue - damage ? long.MaxValue : attacker.Damage + damage;
			bool cityOccupied = false;
			if (win)
			{
				cityOccupied = true;
				++attacker.KillCount;
			}
			else if (battle.AttackerPower >= battle.DefenderPower / 100 * AreaCampWarConfig.BreakPowerPercent)
			{
				++defender.DefenseLayer;
				// The fifth broken layer counts as a defeat, and the defender is sent back to
				// base.
				cityOccupied = defender.DefenseLayer >= 5;
			}
			if (cityOccupied)
			{
				ReturnMemberToBase(defender, true);
			}
			PushMemberActionResult(defender, BuildSelfPatch(defender, true, false, false));

			int honor = win ? 240 : 0;
			int occupyDelta = 0;
			// The city changes hands only when no guards remain after the defender leaves. Income
			// is settled before the owner changes.
			if (cityOccupied && city.Guards.Count <= 0)
			{
				SettleIncome(now, false);
				int oldFactionId = city.FactionId;
				OccupyCity(attacker, city);
				RecordBattlefieldOccupy(attacker, city, oldFactionId);
				occupyDelta = 1;
			}
			RecordPersonalBattle(attacker, battle.CityFactionId, city.Id, defender.Name, win ? 1 : 2);
			TouchMap(city.Id);
			var selfPatch = BuildSelfPatch(attacker, battle.IsDispatch || occupyDelta > 0,
				battle.AttackTokenCost > 0, battle.MoveTokenCost > 0);
			var result = new DData
			{
				{"battleId", battle.Id},
				{"stat", BuildAttackResultData(battle.AttackTokenCost, battle.QuickMarchCost, honor, false, occupyDelta > 0)},
				{"selfPatch", selfPatch},
				{"mapPatch", BuildOperationMapPatch(battle.BaseMapVersion, battle.AttackerOldCityId, city.Id)}
			};
			if (battle.IsDispatch)
				PushMemberActionResult(attacker, selfPatch, battle.AttackTokenCost, battle.MoveTokenCost, 1, honor, occupyDelta);
			// The reservation is removed in finally, so it is released even if rank refresh
			// throws.
			try
			{
				await RefreshMemberRanksAsync(attacker, oldOccupyCount, oldKillCount, oldDamage, now);
				return result;
			}
			finally
			{
				RemoveBattleReservation(battle);
			}
		}
		#endregion
		#endregion

		#region 操作

		/// <summary>
		/// When the client sent a cityVersion that differs from the server's, the error becomes
		/// CampWar_CityExpired with fresh city data. Example: client 3 and server 5 trigger a
		/// reload; no version or a matching one gives the plain error.
		/// </summary>
		private DData BuildDynamicCityFailure(DData args, AreaCampWarCity city, string error)
		{
			int version = self.GetCityVersion(city.Id);
			if (!args.ContainsKey("cityVersion") || args.QueryInt("cityVersion") == version) return ResponseUtil.CommonError(error);
			var failure = ResponseUtil.CommonError("CampWar_CityExpired");
			failure.Set("reloadCityId", city.Id);
			failure.Set("cityVersion", version);
			failure.Set("city", BuildCitySummaryData(city));
			return failure;
		}

		/// <summary>
		/// Unowned cities never count as guarded, whatever their guard list holds.
		/// </summary>
		private static bool HasRealGuards(AreaCampWarCity city) => city.FactionId > 0 && city.Guards.Count > 0;

		/// <summary>
		/// Returns null when the attack may go ahead and fills in its costs; otherwise returns the
		/// error response. now is read once, and callers reuse it.
		/// </summary>
		private DData GetCampWarAttackError(DData args, AreaCampWarMember attacker, AreaCampWarMember commander, AreaCampWarCity city, bool isDispatch,
			bool dispatchTargetOnline, out int attackTokenCost, out int moveTokenCost, out int quickMarchCost, out long now)
		{
			attackTokenCost = 0;
			moveTokenCost = 0;
			quickMarchCost = 0;
			now = DateMgr.Game.Now;
			if (city.FactionId == attacker.FactionId || CampWarCityConfig.IsBaseCity(city.Id)) return BuildDynamicCityFailure(args, city, "CampWar_CannotAttack");
			if (IsMemberInBattle(attacker)) return ResponseUtil.CommonError("Battle_Exists_Other");

			if (isDispatch)
			{
				if (!HasCommandPermission(commander) || commander.FactionId != attacker.FactionId || !CanDispatchMember(attacker, dispatchTargetOnline) || !IsMemberAtBase(attacker))
					return ResponseUtil.CommonError("CampWar_CannotMove");
				string dispatchError = GetDispatchContext(commander, args.QueryInt("startCity"), city,
					out int dispatchType, out var landingCity);
				// A dispatched attack must resolve to type 2; a valid reinforcement still fails as
				// CampWar_CannotAttack.
				if (dispatchError != null || dispatchType != 2)
					return BuildDynamicCityFailure(args, city, dispatchError ?? "CampWar_CannotAttack");
				moveTokenCost = GetDispatchMoveTokenCost(landingCity, now);
			}
			else
			{
				var startCity = GetAttackStartCity(attacker);
				// A member's own attack must target a neighbour of the city returned by
				// GetAttackStartCity.
				if (startCity == null || !CampWarCityConfig.IsNeighbor(startCity.Id, city.Id)) return ResponseUtil.CommonError("CampWar_CannotAttack");
			}

			// Quick march applies only to a member's own attack; it replaces the attack token with
			// one quick-march charge.
			bool quickMarch = !isDispatch && args.QueryBoolean("quick");
			attackTokenCost = quickMarch ? 0 : 1;
			quickMarchCost = quickMarch ? 1 : 0;
			if (attacker.TotalAttackToken < attackTokenCost) return ResponseUtil.CommonError("CampWar_AttackTokenLack");
			return attacker.TotalMoveToken >= moveTokenCost ? null : ResponseUtil.CommonError("CampWar_MoveTokenLack");
		}

		/// <summary>
		/// Queues rank inserts only for the stats that changed, all tagged with the current profile
		/// version.
		/// </summary>
		private void QueueMemberRankChanges(AreaCampWarMember member, int oldOccupyCount, int oldKillCount, long oldDamage, long rankTime)
		{
			long version = self.Data.Profile.Version;
			if (member.OccupyCount != oldOccupyCount) TryInsert((int)RankType.CampWarOccupy, member.Guid, member.OccupyCount, version, rankTime);
			if (member.KillCount != oldKillCount) TryInsert((int)RankType.CampWarKill, member.Guid, member.KillCount, version, rankTime);
			if (member.Damage != oldDamage) TryInsert((int)RankType.CampWarDamage, member.Guid, member.Damage, version, rankTime);
		}

		private static CampWarAttackResultData BuildAttackResultData(int attackTokenCost, int quickMarchCost, int honor, bool isNeutral, bool occupied)
		{
			var flags = CampWarAttackResultFlag.None;
			if (isNeutral) flags |= CampWarAttackResultFlag.NeutralCity;
			if (occupied) flags |= CampWarAttackResultFlag.CityOccupied;
			return new CampWarAttackResultData { Flags = flags, AttackTokenCost = attackTokenCost, QuickMarchCost = quickMarchCost, Honor = honor };
		}

		/// <summary>
		/// Resolves an attack with no battle, using costs already checked by GetCampWarAttackError.
		/// </summary>
		private DData ExecuteCampWarImmediateAttack(DData args, AreaCampWarMember attacker, AreaCampWarCity city, bool isDispatch,
			int attackTokenCost, int moveTokenCost, int quickMarchCost, long now)
		{
			int neutralRobotCount = CampWarCityConfig.GetNeutralRobotCount(city.Id);
			// A neutral city with all its robots beaten is stale, so the request fails as expired.
			if (city.FactionId <= 0 && city.DefeatedRobotCount >= neutralRobotCount)
				return BuildDynamicCityFailure(args, city, "CampWar_CityExpired");

			int oldOccupyCount = attacker.OccupyCount, oldKillCount = attacker.KillCount;
			long oldDamage = attacker.Damage;
			int oldMapVersion = self.MapVersion, attackerOldCityId = attacker.CityId;
			ConsumeAttackToken(attacker, attackTokenCost);
			ConsumeMoveToken(attacker, moveTokenCost);
			if (isDispatch)
			{
				var startCity = self.Data.Cities.GetCity(args.QueryInt("startCity"));
				PlaceDispatchMember(attacker, startCity);
				// For a dispatch, the old city for the map patch is read after placement, so the
				// patch starts from the landing city.
				attackerOldCityId = attacker.CityId;
			}
			AddAttackCount(attacker, now);
			city.LastBattleTime = now;

			int honor = 0, occupyDelta = 0;
			bool neutralCity = city.FactionId <= 0;
			if (neutralCity)
			{
				// Each attack on a neutral city defeats one robot and gives 240 honor, one kill
				// and the configured damage, capped at long.MaxValue.
				honor = 240;
				long damage = Math.Max(0L, CampWarCityConfig.GetNeutralRobotDamage(city.Id));
				++attacker.KillCount;
				attacker.Damage = attacker.Damage > long.MaxValue - damage ? long.MaxValue : attacker.Damage + damage;
				++city.DefeatedRobotCount;
				// Example: with 3 robots, the third successful attack occupies the city.
				bool robotsDefeated = city.DefeatedRobotCount >= neutralRobotCount;
				if (robotsDefeated)
				{
					SettleIncome(now, false);
					int oldFactionId = city.FactionId;
					OccupyCity(attacker, city);
					RecordBattlefieldOccupy(attacker, city, oldFactionId);
					occupyDelta = 1;
				}
				RecordPersonalBattle(attacker, 0, city.Id, string.Empty, 1);
			}
			else
			{
				// Owned cities reaching this path are taken at once; income is settled before
				// OccupyCity changes the owner.
				SettleIncome(now, false);
				int oldFactionId = city.FactionId;
				OccupyCity(attacker, city);
				RecordBattlefieldOccupy(attacker, city, oldFactionId);
				RecordPersonalBattle(attacker, oldFactionId, city.Id, string.Empty, 1);
				occupyDelta = 1;
			}
			TouchMap(city.Id);
			var selfPatch = BuildSelfPatch(attacker, isDispatch || occupyDelta > 0, attackTokenCost > 0, moveTokenCost > 0);
			var result = new DData
			{
				{"stat", BuildAttackResultData(attackTokenCost, quickMarchCost, honor, neutralCity, occupyDelta > 0)},
				{"selfPatch", selfPatch},
				{"mapPatch", BuildOperationMapPatch(oldMapVersion, attackerOldCityId, city.Id)}
			};
			if (isDispatch) PushMemberActionResult(attacker, selfPatch, attackTokenCost, moveTokenCost, 1, honor, occupyDelta);
			// Unlike the confirm step, which awaits a rank refresh, this path only queues rank
			// changes and returns at once.
			QueueMemberRankChanges(attacker, oldOccupyCount, oldKillCount, oldDamage, now);
			return result;
		}
		#endregion
	}
}
