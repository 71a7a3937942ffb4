using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
	/// <summary>
	/// 余烬纷争代理
	/// </summary>
	public partial class AreaCampWarServiceProxy : AreaPlayServiceProxy, IAreaThemeController
	{
		private void InitializeCandidates()
		{
			foreach (var faction in self.Data.Factions.Values)
			{
				if (faction.Candidates.Count > 0)
					continue;
				var candidates = new List<string>();
				// Candidates are seeded only for factions with none yet: the three lowest No
				// values, with CandidateType set to that No. This keeps them apart from
				// self-applied type 9.
				foreach (var pair in self.Data.Members.GetFactionMembers(faction.Id).OrderBy(member => member.No).Take(3))
				{
					pair.CandidateType = pair.No;
					candidates.Add(pair.Guid);
				}
				faction.Candidates = candidates;
				// The vote list must stay index-aligned with Candidates. Both tie-break scans read
				// votes[i] for guids[i].
				faction.CandidateVotes = CreateCandidateVotes(candidates.Count);
			}
		}

		private static List<int> CreateCandidateVotes(int count)
		{
			var votes = new List<int>(count);
			for (var i = 0; i < count; i++)
				votes.Add(0);
			return votes;
		}

		private async ETTask ElectLeadersAsync()
		{
			List<AreaCampWarFaction> powerRefreshFactions = null;
			List<string> powerRefreshGuids = null;
			foreach (var faction in self.Data.Factions.Values)
			{
				// Factions tied on top votes are deferred, so power for all tied candidates is
				// fetched in one batch before any of them is decided.
				var leader = GetLeaderCandidate(faction, ref powerRefreshGuids, out var requiresPowerRefresh);
				if (requiresPowerRefresh)
				{
					powerRefreshFactions ??= new List<AreaCampWarFaction>();
					powerRefreshFactions.Add(faction);
					continue;
				}
				ApplyLeader(faction, leader);
			}
			if (powerRefreshFactions != null)
			{
				// The callback overwrites Power from the latest figure, keeping the old value when
				// "mpw" is missing. Ties are then broken by fresh power.
				await Api.Figure.ResolveLatestAsync(powerRefreshGuids, ApplyLeaderCandidatePower, self.Data.Members);
				foreach (var faction in powerRefreshFactions)
				{
					ApplyLeader(faction, SelectLeaderCandidateByPower(faction));
				}
			}
		}

		private void RefundFailedCandidates()
		{
			// Integer percent. Example: a cost of 500 at a ratio of 80 refunds 400. The division
			// truncates.
			var refundHonor = AreaCampWarConfig.ElectionApplyDiamondCost * AreaCampWarConfig.ElectionFailRefundRatio / 100;
			DData[] attach = { BonusInfo.Export(1002, refundHonor) };
			foreach (var member in self.Data.Members.Values)
			{
				// Only self-applied candidates (type 9) who did not become leader get the refund.
				// Seeded candidates paid nothing.
				if (member.CandidateType != 9 || member.Post == (int)CampWarPost.Leader)
					continue;
				MailComponentSystem.Post(Mail.Personal.Create(ElectionApplyRefundMailTitle, ElectionApplyRefundMailContent).SetAttach(attach, "纷争退还", true), member.Guid);
			}
		}

		private AreaCampWarMember GetLeaderCandidate(AreaCampWarFaction faction, ref List<string> powerRefreshGuids, out bool requiresPowerRefresh)
		{
			requiresPowerRefresh = false;
			var votes = faction.CandidateVotes;
			var guids = faction.Candidates;
			if (guids.Count <= 0)
				return SelectBestPowerMember(self.Data.Members.GetFactionMembers(faction.Id));

			var best = self.Data.Members.GetMember(guids[0]);
			var bestVotes = votes[0];
			var bestCount = 1;
			for (var i = 1; i < guids.Count; i++)
			{
				var voteCount = votes[i];
				if (voteCount > bestVotes)
				{
					best = self.Data.Members.GetMember(guids[i]);
					bestVotes = voteCount;
					bestCount = 1;
				}
				else if (voteCount == bestVotes)
				{
					bestCount++;
				}
			}
			// Any tie on the highest vote count defers the decision. The guids of all candidates
			// holding that count are collected for the power refresh.
			if (bestCount > 1)
			{
				requiresPowerRefresh = true;
				AddTopVoteCandidateGuids(faction, bestVotes, bestCount, ref powerRefreshGuids);
				return null;
			}
			return best;
		}

		private void AddTopVoteCandidateGuids(AreaCampWarFaction faction, int bestVotes, int bestVoteCount, ref List<string> guids)
		{
			if (guids == null)
				guids = new List<string>(bestVoteCount);
			var votes = faction.CandidateVotes;
			var candidateGuids = faction.Candidates;
			for (var i = 0; i < candidateGuids.Count; i++)
			{
				if (votes[i] != bestVotes)
					continue;
				guids.Add(candidateGuids[i]);
			}
		}

		private AreaCampWarMember SelectLeaderCandidateByPower(AreaCampWarFaction faction)
		{
			var votes = faction.CandidateVotes;
			var guids = faction.Candidates;
			var best = self.Data.Members.GetMember(guids[0]);
			var bestVotes = votes[0];
			for (var i = 1; i < guids.Count; i++)
			{
				var candidate = self.Data.Members.GetMember(guids[i]);
				var voteCount = votes[i];
				// Equal votes fall back to higher power, then the ordinal-smaller Guid, so the
				// result does not depend on candidate order.
				if (voteCount > bestVotes || (voteCount == bestVotes && IsBetterLeaderCandidate(candidate, best)))
				{
					best = candidate;
					bestVotes = voteCount;
				}
			}
			return best;
		}

		private static AreaCampWarMember SelectBestPowerMember(List<AreaCampWarMember> members)
		{
			if (members.Count <= 0)
				return null;

			var best = members[0];
			for (var i = 1; i < members.Count; i++)
			{
				var member = members[i];
				if (IsBetterLeaderCandidate(member, best))
					best = member;
			}
			return best;
		}

		private static bool IsBetterLeaderCandidate(AreaCampWarMember member, AreaCampWarMember best)
		{
			if (member.Power != best.Power)
				return member.Power > best.Power;
			// The ordinal Guid comparison makes the choice deterministic when powers are equal.
			return string.CompareOrdinal(member.Guid, best.Guid) < 0;
		}

		private void ApplyLeader(AreaCampWarFaction faction, AreaCampWarMember leader)
		{
			if (leader == null)
				return;
			faction.Leader = leader.Guid;
			leader.Post = (int)CampWarPost.Leader;
			AppendFactionNews(faction.Id, (int)CampWarFactionNewsEvent.LeaderElected, leader.Guid, string.Empty, DateMgr.Game.Now);
			PushFactionNewsChanged(faction.Id);
		}

		private static void ApplyLeaderCandidatePower(AreaCampWarMemberContainer members, string guid, DData figure)
		{
			var member = members.GetMember(guid);
			member.Power = figure.QueryLong("mpw", member.Power);
		}

		private void RecoverRuntimeTimers()
		{
			if (self.Data.IsActive && CanBattle())
			{
				StartRuntimeTimers();
				return;
			}
			StopRuntimeTimers();
		}

		private void StartRuntimeTimers()
		{
			// Catch-up runs first, then scheduling, so each timer is computed from the watermarks
			// as they stand after the catch-up.
			if (!ValidateRunningWatermarks())
			{
				StopRuntimeTimers();
				return;
			}
			var now = DateMgr.Game.Now;
			RecoverTokens(now);
			SettleIncome(now);
			ScheduleTokenRecoverTimer(now);
			ScheduleIncomeSettleTimer(now);
			RunDailyAutoGuard(now);
			ScheduleDailyAutoGuardTimer(now);
		}

		private void StopRuntimeTimers()
		{
			RemoveRuntimeTimer(ref self.TokenRecoverTimerId);
			RemoveRuntimeTimer(ref self.IncomeSettleTimerId);
			RemoveRuntimeTimer(ref self.DailyAutoGuardTimerId);
		}

		private void RemoveRuntimeTimer(ref long timerId)
		{
			if (timerId == 0)
				return;
			TimerComponent.Instance.Remove(timerId);
			timerId = 0;
		}

		private void ScheduleTokenRecoverTimer(long now)
		{
			if (self.TokenRecoverTimerId != 0)
				return;
			var nextTime = GetNextTokenRecoverTime();
			if (!CanScheduleRunningTimer(nextTime))
				return;
			self.TokenRecoverTimerId = TimerComponent.Instance.Delay(GetTimerDelayMilliseconds(now, nextTime), OnTokenRecoverTimer);
		}

		private void OnTokenRecoverTimer()
		{
			// The id is cleared before the work so the finally call can schedule again. The
			// finally runs even if recovery throws, keeping the timer chain going.
			self.TokenRecoverTimerId = 0;
			try
			{
				RecoverTokens(DateMgr.Game.Now);
			}
			catch (Exception exception)
			{
				Log.Error($"余烬纷争行动令恢复定时器异常，service:{Id}，version:{self.Data.Profile.Version}\n{exception}");
			}
			finally
			{
				ScheduleTokenRecoverTimer(DateMgr.Game.Now);
			}
		}

		private long GetNextTokenRecoverTime()
		{
			var profile = self.Data.Profile;
			var attackTime = GetNextRecoverTime(profile.LastAttackTokenRecoverTime, AreaCampWarConfig.AttackTokenRecoverInterval);
			var moveTime = GetNextRecoverTime(profile.LastMoveTokenRecoverTime, AreaCampWarConfig.MoveTokenRecoverInterval);
			// A zero means that kind of token has no valid watermark or interval, so only the
			// other kind sets the next wake time.
			if (attackTime <= 0)
				return moveTime;
			if (moveTime <= 0)
				return attackTime;
			return Math.Min(attackTime, moveTime);
		}

		private void ScheduleIncomeSettleTimer(long now)
		{
			if (self.IncomeSettleTimerId != 0)
				return;
			var seconds = BattleReservationTimeoutSeconds;
			var nextTime = GetNextRecoverTime(self.Data.Profile.LastIncomeSettleTime, seconds);
			if (!CanScheduleRunningTimer(nextTime))
				return;
			self.IncomeSettleTimerId = TimerComponent.Instance.Delay(GetTimerDelayMilliseconds(now, nextTime), OnIncomeSettleTimer);
		}

		private void OnIncomeSettleTimer()
		{
			self.IncomeSettleTimerId = 0;
			try
			{
				SettleIncome(DateMgr.Game.Now);
			}
			catch (Exception exception)
			{
				Log.Error($"余烬纷争收益结算定时器异常，service:{Id}，version:{self.Data.Profile.Version}\n{exception}");
			}
			finally
			{
				ScheduleIncomeSettleTimer(DateMgr.Game.Now);
			}
		}

		private bool CanScheduleRunningTimer(long time)
		{
			if (time <= 0 || !self.Data.IsActive || !IsBattleState())
				return false;
			var runningTime = self.Timer.GetStateTime((int)CampWarState.Battle);
			// No timer is scheduled at or past the Battle state time, so the chain stops there by
			// itself.
			return DateMgr.Game.Now < runningTime && time < runningTime;
		}

		private static long GetNextRecoverTime(long lastTime, int interval)
		{
			if (lastTime <= 0 || interval <= 0)
				return 0;
			return lastTime + interval;
		}

		private static long GetTimerDelayMilliseconds(long now, long nextTime)
		{
			// Times are in seconds, and the delay is at least one second, so a time already passed
			// fires almost at once instead of with a zero or negative delay.
			return Math.Max(1, nextTime - now) * 1000L;
		}

		private void RecoverTokens(long now)
		{
			if (!ValidateRunningWatermarks())
				return;
			var runningTime = self.Timer.GetStateTime((int)CampWarState.Battle);
			if (now >= runningTime)
				return;
			var profile = self.Data.Profile;
			RecoverAttackTokens(profile, now);
			RecoverMoveTokens(profile, now);
		}

		private void RecoverAttackTokens(AreaCampWarProfile profile, long now)
		{
			var interval = AreaCampWarConfig.AttackTokenRecoverInterval;
			if (interval <= 0)
				return;
			// Only whole intervals are granted, and the watermark moves by exactly count *
			// interval so the leftover carries over. Example: interval 600, 1500 seconds elapsed,
			// 2 tokens, watermark moves 1200.
			var count = (int)((now - profile.LastAttackTokenRecoverTime) / interval);
			if (count <= 0)
				return;
			profile.LastAttackTokenRecoverTime += count * interval;
			// Every member gets the same count, capped at the max. Tokens above the cap are lost,
			// but the watermark still advances.
			foreach (var member in self.Data.Members.Values)
				member.AttackToken = Math.Min(AreaCampWarConfig.MaxAttackToken, member.AttackToken + count);
		}

		private void RecoverMoveTokens(AreaCampWarProfile profile, long now)
		{
			var interval = AreaCampWarConfig.MoveTokenRecoverInterval;
			if (interval <= 0)
				return;
			var count = (int)((now - profile.LastMoveTokenRecoverTime) / interval);
			if (count <= 0)
				return;
			profile.LastMoveTokenRecoverTime += count * interval;
			foreach (var member in self.Data.Members.Values)
				member.MoveToken = Math.Min(AreaCampWarConfig.MaxMoveToken, member.MoveToken + count);
		}

		private void SettleIncome(long now, bool allowSettlementBoundary = false)
		{
			// With allowSettlementBoundary the Battle state check is skipped, so a final
			// settlement can still run after that state has ended.
			if (!ValidateRunningWatermarks(!allowSettlementBoundary))
				return;
			var profile = self.Data.Profile;
			// Time is clamped to the Battle state time, so income never accrues past it even when
			// settlement runs late.
			var maxTime = self.Timer.GetStateTime((int)CampWarState.Battle);
			if (now > maxTime)
				now = maxTime;
			var seconds = BattleReservationTimeoutSeconds;
			if (seconds <= 0)
				return;
			// Only whole periods are settled; the remainder stays before LastIncomeSettleTime and
			// is picked up on a later call. Example: periods of 300 seconds, 750 seconds elapsed,
			// count 2, watermark moves 600.
			var count = (int)((now - profile.LastIncomeSettleTime) / seconds);
			if (count <= 0)
				return;

			var elapsedSeconds = (long)count * seconds;
			var incomeEndTime = profile.LastIncomeSettleTime + elapsedSeconds;
			var activeMinutes = CountIncomeActiveMinutes(profile.LastIncomeSettleTime, incomeEndTime);
			if (activeMinutes <= 0)
			{
				profile.LastIncomeSettleTime = incomeEndTime;
				return;
			}

			// The array is indexed directly by faction id, so ids from A to D must stay below 5.
			// Cities whose id is None or lower are skipped above.
			Span<int> cityIncomePerMinuteByFaction = stackalloc int[5];
			foreach (var city in self.Data.Cities.Values)
			{
				if (city.FactionId <= (int)CampWarFactionType.None)
					continue;
				var incomePerMinute = CampWarCityConfig.GetHonorPerMinute(city.Id);
				if (incomePerMinute <= 0)
					continue;
				cityIncomePerMinuteByFaction[city.FactionId] += incomePerMinute;
			}

			var rankChanged = false;
			for (var factionId = (int)CampWarFactionType.A; factionId <= (int)CampWarFactionType.D; factionId++)
			{
				// int multiplication: per-minute income times minutes must fit in int or it
				// overflows.
				var oldHonor = cityIncomePerMinuteByFaction[factionId] * activeMinutes;
				if (oldHonor <= 0)
					continue;
				var faction = self.Data.Factions.GetFaction(factionId);
				faction.Honor += oldHonor;
				TouchFaction(factionId);
				rankChanged = true;
			}
			if (rankChanged)
				TryInsert(2061, BuildFactionRankScores(),
					profile.Version, 0L);
			profile.LastIncomeSettleTime = incomeEndTime;
		}

		private bool ValidateRunningWatermarks(bool requireRunningState = true)
		{
			// All three watermarks must be at or after the Running state time. Otherwise the
			// elapsed counts would cover time before the war began, and recovery is refused.
			if (!self.Data.IsActive || self.Timer == null || requireRunningState && !IsBattleState())
				return false;
			var profile = self.Data.Profile;
			var runningTime = self.Timer.GetStateTime((int)CampWarState.Running);
			var isValid = runningTime > 0 && profile.LastAttackTokenRecoverTime >= runningTime &&
				profile.LastMoveTokenRecoverTime >= runningTime &&
				profile.LastIncomeSettleTime >= runningTime;
			if (!isValid)
			{
				Log.Error($"余烬纷争征战恢复水位非法，拒绝启动运行期恢复，service:{Id}，version:{profile.Version}，running:{runningTime}，attack:{profile.LastAttackTokenRecoverTime}，move:{profile.LastMoveTokenRecoverTime}，income:{profile.LastIncomeSettleTime}");
			}
			return isValid;
		}

		private int CountIncomeActiveMinutes(long startTime, long endTime)
		{
			// A start time not on a whole minute yields zero minutes. The caller then moves the
			// watermark forward anyway, so that whole window earns nothing.
			if (startTime >= endTime || startTime % 60 != 0)
				return 0;
			long activeCloseSeconds = 0;
			// Each day runs from GetDayStartTime for 86400 seconds. Its first 36000 seconds (ten
			// hours) earn nothing. Example: 09:00 to 11:00 on one day gives 7200 seconds minus
			// 3600 closed, which is 60 minutes.
			for (var dayStart = DateMgr.Game.GetDayStartTime(startTime); dayStart < endTime; dayStart += 86400)
			{
				var dayEnd = dayStart + 86400;
				var beginTime = Math.Max(startTime, dayStart);
				var finalTime = Math.Min(endTime, dayEnd);
				var closeBegin = dayStart;
				var closeEnd = dayStart + 36000;
				var closedSeconds = Math.Max(0, Math.Min(finalTime, closeEnd) - Math.Max(beginTime, closeBegin));
				activeCloseSeconds += finalTime - beginTime - closedSeconds;
			}
			return (int)(activeCloseSeconds / 60);
		}

		public RankRecord[] QueryFactionRankRecords()
		{
			var factions = self.Data?.Factions;
			if (factions == null || factions.Count == 0)
				return Array.Empty<RankRecord>();

			var records = new RankRecord[factions.Count];
			var count = 0;
			foreach (var faction in factions.Values)
			{
				// Negative honor is ranked and reported as zero.
				var honor = Math.Max(0, faction.Honor);
				records[count++] = new RankRecord
				{
					Guid = faction.Id.ToString(),
					Score = honor,
					SortValue = honor,
					Payload = faction.Id
				};
			}
			Array.Sort(records, CompareFactionRankRecord);
			for (var i = 0; i < records.Length; i++)
				records[i].Rank = i + 1;
			return records;
		}

		private static int CompareFactionRankRecord(RankRecord left, RankRecord right)
		{
			var compare = right.Score.CompareTo(left.Score);
			// Higher score ranks first. On equal scores the ordinal-larger id string ranks first.
			if (compare == 0)
				return string.CompareOrdinal(right.Guid, left.Guid);
			return compare;
		}

		private Dictionary<string, long> BuildFactionRankScores()
		{
			var records = QueryFactionRankRecords();
			var scores = new Dictionary<string, long>(records.Length);
			foreach (var record in records)
				scores.Add(record.Guid, record.Score);
			return scores;
		}

		private async ETTask UpdateFactionRankAsync()
		{
			await TryInsertAsync(2061, BuildFactionRankScores(), self.Data.Profile.Version, 0);
		}

		private async ETTask BalanceRankRewardsAsync(long settlementTime)
		{
			var rankDate = self.Data.Profile.Version;
			await BalanceFactionRankRewardsAsync(settlementTime);
			await BalanceRankAsync(2062, rankDate, settlementTime, 0);
			await BalanceRankAsync(2063, rankDate, settlementTime, 0);
			await BalanceRankAsync(2064, rankDate, settlementTime, 0);
		}

		private async ETTask BalanceFactionRankRewardsAsync(long settlementTime)
		{
			var records = QueryFactionRankRecords();
			if (records.Length <= 0)
				return;
			var distributions = new Dictionary<int, List<CampWarFactionRankRewardData>>();
			foreach (var record in records)
			{
				if (!int.TryParse(record.Guid, out var factionId))
				{
					Log.Error("余烬纷争阵营排行成员编号非法：" + record.Guid);
					continue;
				}
				var faction = self.Data.Factions.GetFaction(factionId);
				if (faction == null)
				{
					Log.Error($"余烬纷争阵营排行奖励找不到阵营，阵营:{factionId}，名次:{record.Rank}");
					continue;
				}
				var members = self.Data.Members.GetFactionMembers(factionId);
				foreach (var member in members)
				{
					// Rewards are grouped by the distribution of each member's game server, giving
					// one send per distribution. Members whose server cannot be resolved are
					// logged and skipped.
					var gameServer = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(member.Guid));
					if (gameServer == null)
					{
						Log.Error("余烬纷争阵营排行奖励找不到玩家所在游戏服，玩家:" + member.Guid);
						continue;
					}
					if (!distributions.TryGetValue(gameServer.DistId, out var list))
					{
						list = new List<CampWarFactionRankRewardData>();
						distributions[gameServer.DistId] = list;
					}
					list.Add(new CampWarFactionRankRewardData
					{
						Guid = member.Guid,
						Rank = record.Rank,
						FactionId = factionId,
						Post = ResolveFactionRewardPost(faction, member.Guid)
					});
				}
			}
			foreach (var kvp in distributions)
			{
				var data = new DData(2);
				data.Set("time", settlementTime);
				data.Set("list", kvp.Value);
				var result = await SendDist(kvp.Key, (ushort)10553, data);
				if (!ErrType.IsSuccess(result))
					Log.Error($"余烬纷争阵营排行奖励发放失败，区服:{kvp.Key}，结果:{result}");
			}
		}

		private static int ResolveFactionRewardPost(AreaCampWarFaction faction, string guid)
		{
			if (guid == faction.Leader)
				return (int)CampWarPost.Leader;
			if (ListHelper.Contains(faction.Deputies, guid))
				return (int)CampWarPost.Deputy;
			return (int)CampWarPost.None;
		}

		private void CompensateUnclaimedIncome(long settlementTime)
		{
			foreach (var member in self.Data.Members.Values)
			{
				var honor = GetClaimableHonor(member);
				if (honor <= 0)
					continue;
				var data = new DData(4);
				data.Set("guid", member.Guid);
				data.Set("version", self.Data.Profile.Version);
				data.Set("honor", honor);
				data.Set("time", settlementTime);
				Push(member.Guid, "CampWarIncomeCompensation", data);
				// ClaimedHonor is raised by the pushed amount so a later GetClaimableHonor returns
				// zero for the same honor.
				member.ClaimedHonor += honor;
			}
		}

		private async ETTask RefreshMemberRanksAsync(AreaCampWarMember member, int oldOccupyCount,
			int oldKillCount, long oldDamage, long rankTime)
		{
			var rankDate = self.Data.Profile.Version;
			var occupyCount = member.OccupyCount;
			var killCount = member.KillCount;
			var damage = member.Damage;
			// Each ranking is written only when its value changed, saving a write per unchanged
			// stat.
			if (occupyCount != oldOccupyCount)
			{
				await TryInsertAsync(2062, member.Guid, occupyCount, rankDate, rankTime);
			}
			if (killCount != oldKillCount)
			{
				await TryInsertAsync(2063, member.Guid, killCount, rankDate, rankTime);
			}
			if (damage != oldDamage)
			{
				await TryInsertAsync(2064, member.Guid, damage, rankDate, rankTime);
			}
		}

		private bool IsOpening()
		{
			return self.Timer != null && self.Timer.State.CanRequestEntry();
		}

		private bool CanJoin()
		{
			return self.Timer != null && self.Timer.State.CanRequestJoin();
		}

		private bool CanCandidacy()
		{
			return self.Timer != null && self.Timer.State.CanRequestCandidacy();
		}

		private bool CanElection()
		{
			return self.Timer != null && self.Timer.State.CanRequestElection();
		}

		private bool CanVote()
		{
			return self.Timer != null && self.Timer.State.CanRequestVote();
		}

		private bool CanBattle()
		{
			return self.Timer != null && self.Timer.State.CanRequestBattle();
		}

		private bool IsBattleState()
		{
			// Unlike CanBattle, this reads Timer without a null check, so callers must have
			// checked Timer first.
			return self.Timer.State.CanRequestBattle();
		}

		private bool IsElectionApplyState()
		{
			return CanCandidacy();
		}

		private bool IsVoteState()
		{
			return CanVote();
		}

		private DData CheckOpening()
		{
			if (!IsOpening())
				return ResponseUtil.CommonError("CampWar_NotOpen");
			return null;
		}

		private DData CheckBattleStage()
		{
			if (!CanBattle())
				return ResponseUtil.CommonError("CampWar_NotInBattle");
			return null;
		}

		private DData CheckTruce()
		{
			if (!AreaCampWarConfig.IsTruceTime(DateMgr.Game.Now))
				return null;
			return ResponseUtil.CommonError("CampWar_InTruce");
		}

		private AreaCampWarMember GetMember(DData args)
		{
			var uid = RadixHelper.UID(args.QueryLong("me", 0L));
			return self.Data.Members.GetMember(uid);
		}

		private AreaCampWarMember GetOrJoinMember(DData args)
		{
			var guid = RadixHelper.UID(args.QueryLong("me", 0L));
			var member = self.Data.Members.GetMember(guid);
			if (member != null)
				return member;
			// New members start with the configured token counts. The fallback profile keeps
			// defaults for fields that args does not supply.
			member = self.Data.Members.NewMember(guid, AreaCampWarConfig.InitAttackToken, AreaCampWarConfig.InitMoveToken);
			member.AllowDispatch = true;
			InitializeMemberFallbackProfile(member, args);
			return member;
		}

		private CampWarEntryNoticeData BuildEntryNotice(string guid, AreaCampWarMember member)
		{
			var version = self.Data.Profile.Version;
			var auctionPlayer = string.IsNullOrEmpty(guid) ? null : self.Data.AuctionPlayers.GetPlayer(guid);
			return new CampWarEntryNoticeData
			{
				Version = version,
				WorldAuctionLotCount = self.Data.WorldAuctionLotCount,
				FactionOrderLatestId = IsAssigned(member) ?
					self.Data.FactionOrders.GetLatestOrderId(member.FactionId) : 0,
				AuctionRefundAmount = auctionPlayer?.RefundAmount ?? 0L,
				AuctionRefundVersion = auctionPlayer?.RefundVersion ?? 0,
				Self = IsAssigned(member) ? BuildMemberSelfData(member) : null
			};
		}

		private void PushEntryNotice()
		{
			PushData((int)CampWarPushType.EntryNotice, BuildEntryNotice(null, null));
		}

		private static void InitializeMemberFallbackProfile(AreaCampWarMember member, DData args)
		{
			member.Dist = args.QueryInt("dist", member.Dist);
			member.Name = args.QueryString("name", member.Name);
			member.Level = args.QueryInt("level", member.Level);
			member.Icon = args.QueryInt("icon", member.Icon);
			member.Frame = args.QueryInt("frame", member.Frame);
			member.Power = args.QueryLong("power", member.Power);
		}

		private int GetClaimableHonor(AreaCampWarMember member)
		{
			var faction = self.Data.Factions.GetFaction(member.FactionId);
			if (faction == null)
				return 0;
			// Claimable honor is the faction's total honor minus what this member already claimed,
			// and never below zero.
			return Math.Max(0, faction.Honor - member.ClaimedHonor);
		}

		private void Trace(string message)
		{
			Log.Event($"[AreaCampWar|{Id}({self.Timer?.StartTimeDesc ?? string.Empty})] {message}");
		}

		[ServerCommand(10501)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_ENTRY(DData args)
		{
			await ETTask.CompletedTask;
			var errData = CheckOpening();
			if (errData != null)
				return errData;
			RecoverTokens(DateMgr.Game.Now);
			var uid = RadixHelper.UID(args.QueryLong("me", 0L));
			var member = self.Data.Members.GetMember(uid);
			return new DData("entry", BuildEntryNotice(uid, member));
		}

		[ServerCommand(10502)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_JOIN(DData args)
		{
			if (!CanJoin())
				return ResponseUtil.CommonError("CampWar_NotInRegister");
			GetOrJoinMember(args);
			return new DData("version", self.Data.Profile.Version);
		}

		[ServerCommand(10527)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_CHAT(DData args)
		{
			await ETTask.CompletedTask;
			var state = self.Timer?.State ?? (int)CampWarState.None;
			// Chat is allowed from Opening up to, but not including, Settlement.
			if (state < (int)CampWarState.Opening || state >= (int)CampWarState.Settlement)
				return ResponseUtil.CommonError("CampWar_NotOpen");
			PostDists(10556, args, 0);
			return ResponseUtil.Success;
		}

		[ServerCommand(10503)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_ELECTION_APPLY(DData args)
		{
			if (!IsElectionApplyState())
				return ResponseUtil.CommonError("CampWar_NotInElectionApply");
			var member = GetMember(args);
			if (!IsAssigned(member))
				return ResponseUtil.CommonError("CampWar_ElectionApplyInvalid");
			var faction = self.Data.Factions.GetFaction(member.FactionId);
			if (faction == null)
				return ResponseUtil.CommonError("CampWar_ElectionApplyInvalid");
			var guids = faction.Candidates;
			var votes = faction.CandidateVotes;
			if (guids.Contains(member.Guid))
				return ResponseUtil.CommonError("CampWar_ElectionApplyInvalid");

			var text = args.QueryString("text", string.Empty);
			member.CandidateText = text;
			member.CandidateType = 9;
			// Guid and a zero vote count are appended together so the two lists keep the same
			// indexes.
			guids.Add(member.Guid);
			faction.Candidates = guids;
			votes.Add(0);
			faction.CandidateVotes = votes;
			var list = await BuildCandidatesAsync(faction);
			return new DData("list", list);
		}

		[ServerCommand(10504)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_SET_CANDIDATE_TEXT(DData args)
		{
			await ETTask.CompletedTask;
			if (!IsElectionApplyState())
				return ResponseUtil.CommonError("CampWar_NotInElectionApply");
			var member = GetMember(args);
			if (member == null || !CampWarCandidateType.IsCandidate(member.CandidateType))
				return ResponseUtil.CommonError("CampWar_CandidateExpired");
			var text = args.QueryString("text", string.Empty);
			member.CandidateText = text;
			return new DData("text", member.CandidateText);
		}

		[ServerCommand(10505)]
		public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_CANDIDATES(DData args)
		{
			if (!CanElection())
				return ResponseUtil.CommonError("CampWar_NotInElection");
			var member = GetMember(args);
			// member is used without a null check, so the query assumes the caller is already a
			// member.
			var faction = self.Data.Factions.GetFaction(member.FactionId);
			var list = await BuildCandidatesAsync(faction);
			return new DData("list", list, "vote", member.VoteNo);
		}
	}
}
