using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 余烬纷争·跨区域阵营战
    /// </summary>
    [PlayServiceProxy(AppType.CampWarArea, PlayServiceType.CAMPWAR)]
    public partial class AreaCampWarServiceProxy: AreaPlayServiceProxy, IAreaThemeController
    {
        private const int GMAttackRecordBatchSize = 100;
        private const int GMContestDefaultCityId = 999;
        private bool m_GMAttackRunning;
        private List<string> m_GMAttackOperationRecords;
        private const string Mail_CampWarElectionApplyRefundTitle = "Mail_CampWarElectionApplyRefundTitle";
        private const string Mail_CampWarElectionApplyRefundContent = "Mail_CampWarElectionApplyRefundContent";
        private const int MapPushDelayMilliseconds = 1000;
        private const int MapPatchCityLimit = 30;
        private const int BattleReservationTimeoutSeconds = 60;
        private const int SettlementBattlePollMilliseconds = 100;
        protected AreaCampWarService self;

        internal void AllowDispatchMembers(string operatorGuid, int count, bool allowOnline)
        {
            AreaCampWarMember operatorMember = self.Data.Members.GetMember(operatorGuid);
            if (!IsAssigned(operatorMember))
            {
                Log.Warning($"余烬纷争允许调遣GM指令执行者未分配阵营，玩家：{operatorGuid}");
                return;
            }

            int factionId = operatorMember.FactionId;
            List<AreaCampWarMember> members = self.Data.Members.GetFactionMembers(factionId);
            // A count of zero or less means the whole faction. A positive count is capped at the
            // member total and applies to the first members in list order.
            int targetCount = count > 0 ? Math.Min(count, members.Count) : members.Count;
            int changed = 0;
            for (int i = 0; i < targetCount; i++)
            {
                AreaCampWarMember member = members[i];
                // Members that already have every requested flag are skipped, so only real changes
                // are counted. Asking for offline dispatch never clears the online flag.
                if (member.AllowDispatch && (!allowOnline || member.AllowOnlineDispatch))
                    continue;

                member.AllowDispatch = true;
                if (allowOnline)
                    member.AllowOnlineDispatch = true;
                ++changed;
            }

            string flagName = allowOnline ? "在线" : "离线";
            Log.EventYellow($"余烬纷争允许{flagName}调遣GM指令处理完成，阵营：{factionId}，目标成员数：{targetCount}，实际变更数：{changed}");
        }

        /// <summary>
        /// 给全部报名成员增加攻城令或迁城令，补至当前存储上限。
        /// </summary>
        internal DData AddMemberTokens(string operatorGuid, int amount, bool attackToken)
        {
            // During battle, natural token recovery is applied first, so the top-up builds on
            // current values rather than stale ones.
            if (IsBattleState())
                RecoverTokens(DateMgr.Game.Now);

            int maxToken = attackToken ? AreaCampWarConfig.MaxAttackToken : AreaCampWarConfig.MaxMoveToken;
            // An amount of zero or less fills every member up to the storage cap.
            int addAmount = amount > 0 ? amount : maxToken;
            int memberCount = 0;
            int changed = 0;
            foreach (AreaCampWarMember member in self.Data.Members.Values)
            {
                ++memberCount;
                int oldToken = attackToken ? member.AttackToken : member.MoveToken;
                // The sum is widened to long so that a very large amount cannot overflow before it
                // is capped. For example, with old 3, add 5 and max 6, the result is 6.
                int newToken = (int)Math.Min(maxToken, (long)oldToken + addAmount);
                // Members who are already at the cap get no push and are not counted as changed.
                if (newToken == oldToken)
                    continue;
                if (attackToken)
                    member.AttackToken = newToken;
                else
                    member.MoveToken = newToken;
                PushMemberActionResult(member, BuildSelfPatch(member, false, attackToken, !attackToken), 0, 0, 0, 0, 0);
                ++changed;
            }

            string tokenName = attackToken ? "攻城令" : "迁城令";
            Log.EventYellow($"余烬纷争增加{tokenName}GM指令处理完成，发起者：{operatorGuid}，增加数量：{addAmount}，" +
                $"存储上限：{maxToken}，报名成员数：{memberCount}，实际变更数：{changed}");
            return new DData("count", memberCount, "changed", changed, "amount", addAmount, "max", maxToken);
        }

        internal DData StartGMAttack(string operatorGuid, int targetCityId, bool allFactions, bool focusAttack, bool decisiveFocus, bool contest)
        {
            // A contest with no target falls back to the default city id.
            if (contest && targetCityId <= 0)
                targetCityId = GMContestDefaultCityId;
            DData startError = GetGMAttackStartError(operatorGuid, targetCityId, allFactions, focusAttack, decisiveFocus, contest);
            if (startError != null)
                return startError;
            // This guard covers only one background run at a time on this proxy. Its flag is
            // cleared in the finally block of the background task, so a failed run still releases
            // it.
            if (m_GMAttackRunning)
                return ResponseUtil.CommonError("已有余烬纷争批量攻击GM正在执行");

            // The flag and the record list are set before the background task starts, so
            // operations logged during the run have a list to append to.
            m_GMAttackRunning = true;
            m_GMAttackOperationRecords = new List<string>();
            string attackName = GetGMAttackName(allFactions, focusAttack, decisiveFocus, contest);
            HornServer(HornType.Notice, $"【余烬纷争】{attackName}已开启，部队正在后台执行攻击");
            // This runs as a fire-and-forget coroutine. The command returns Success at once, and
            // the real outcome is reported later by notice or horn.
            RunGMAttackInBackgroundAsync(operatorGuid, targetCityId, allFactions, focusAttack, decisiveFocus, contest, attackName).Coroutine();
            return ResponseUtil.Success;
        }

        private DData GetGMAttackStartError(string operatorGuid, int targetCityId, bool allFactions, bool focusAttack, bool decisiveFocus, bool contest)
        {
            if (!CanBattle())
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotInBattle);

            DData truceError = CheckTruce();
            if (truceError != null)
                return truceError;

            AreaCampWarMember operatorMember = self.Data.Members.GetMember(operatorGuid);
            // Operator membership is only required for single-faction runs. In all-factions mode
            // operatorMember may be null, and the focus branch below would then dereference it.
            if (!allFactions && !IsAssigned(operatorMember))
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotAssigned);

            // The start check passes as soon as one focus city can be attacked. It does not check
            // whether that city can be reached.
            if (focusAttack || decisiveFocus)
            {
                AreaCampWarFaction faction = self.Data.Factions.GetFaction(operatorMember.FactionId);
                foreach (int cityId in faction.FocusCities)
                {
                    AreaCampWarCity city = self.Data.Cities.GetCity(cityId);
                    if (city == null || CampWarCityConfig.IsBaseCity(cityId) || city.FactionId == faction.Id)
                        continue;
                    return null;
                }
                return ResponseUtil.CommonError("当前阵营未设置可攻击的集火目标");
            }

            if (targetCityId > 0)
            {
                AreaCampWarCity city = self.Data.Cities.GetCity(targetCityId);
                if (city == null || CampWarCityConfig.IsBaseCity(targetCityId))
                    return ResponseUtil.CommonError(DLanguageKey.CampWar_CityInvalid);
                if (contest && !allFactions && GetGMContestOpponentFactionId(operatorMember.FactionId, city.FactionId) <= 0)
                    return ResponseUtil.CommonError("当前没有可参与争夺的对方阵营");
            }
            if (contest && allFactions)
            {
                int activeFactionCount = 0;
                // Faction ids are assumed to be 1 through 4.
                for (int factionId = 1; factionId <= 4; ++factionId)
                {
                    if (self.Data.Members.GetFactionMembers(factionId).Count > 0)
                        ++activeFactionCount;
                }
                if (activeFactionCount < 2)
                    return ResponseUtil.CommonError("当前参与争夺的阵营不足两个");
            }
            return null;
        }

        private async ETTask RunGMAttackInBackgroundAsync(string operatorGuid, int targetCityId, bool allFactions, bool focusAttack,
            bool decisiveFocus, bool contest, string attackName)
        {
            DData result = null;
            Exception exception = null;
            try
            {
                // When several mode flags are set, contest wins over decisive focus, and decisive
                // focus wins over focus attack.
                result = contest
                    ? await GMContestAsync(operatorGuid, targetCityId, allFactions)
                    : decisiveFocus
                    ? await GMAttackFocusAsync(operatorGuid, true)
                    : focusAttack
                    ? await GMAttackFocusAsync(operatorGuid, false)
                    : await GMAttackMembersAsync(operatorGuid, targetCityId, allFactions);
            }
            catch (Exception e)
            {
                exception = e;
                Log.Error($"余烬纷争{attackName}后台执行异常，发起者：{operatorGuid}，异常：{e}");
            }
            finally
            {
                // The nested finally resets the running flag and the records even when writing the
                // summary log throws. Otherwise no later GM attack could start.
                try
                {
                    OutputGMAttackOperationRecords(attackName, operatorGuid);
                }
                finally
                {
                    m_GMAttackOperationRecords = null;
                    m_GMAttackRunning = false;
                }
            }

            // The result is reported after the state is reset, so a new run may already have
            // started by the time the operator is notified.
            if (exception != null)
                Api.Player.Notice(operatorGuid, $"余烬纷争{attackName}执行失败，请查看服务端日志");
            else if (!ErrType.IsSuccess(result))
                Api.Player.Notice(operatorGuid, $"余烬纷争{attackName}已结束：{ErrType.GetErrorDesc(result)}");
            else
                HornServer(HornType.Notice, $"【余烬纷争】{attackName}已完成：攻击{result.QueryInt("attacks", 0)}次，" +
                    $"占领{result.QueryInt("occupied", 0)}座，驻防{result.QueryInt("garrisoned", 0)}人");
        }

        private void RecordGMAttackOperation(string operation, int factionId, AreaCampWarMember member, AreaCampWarCity city,
            bool success, string detail)
        {
            List<string> records = m_GMAttackOperationRecords;
            // Records are kept only while a background run is active. Calls made outside a run,
            // such as a direct GMAttackMembersAsync, are silently ignored.
            if (records == null)
                return;
            string memberName = string.IsNullOrEmpty(member.Name) ? "未命名" : member.Name;
            records.Add($"[{records.Count + 1:D5}] {operation}|执行结果:{(success ? "成功" : "失败")}|" +
                $"阵营:{factionId}|成员名称:{memberName}|成员GUID:{member.Guid}|序号:{member.No}|城池:{city.Id}|{detail}");
        }

        private static bool IsGMExpectedResourceLack(DData result)
        {
            string error = ErrType.GetErrorDesc(result);
            return error == DLanguageKey.CampWar_AttackTokenLack || error == DLanguageKey.CampWar_MoveTokenLack;
        }

        private void OutputGMAttackOperationRecords(string attackName, string operatorGuid)
        {
            List<string> records = m_GMAttackOperationRecords;
            if (records == null || records.Count == 0)
            {
                Log.EventYellow($"余烬纷争{attackName}GM操作记录汇总，发起者：{operatorGuid}，记录数：0");
                return;
            }
            // This is a ceiling division. For example, 250 records with a batch size of 100 gives
            // 3 batches of 100, 100 and 50.
            int batchCount = (records.Count + GMAttackRecordBatchSize - 1) / GMAttackRecordBatchSize;
            for (int batch = 0; batch < batchCount; ++batch)
            {
                int start = batch * GMAttackRecordBatchSize;
                // The last batch takes only what remains, so GetRange never goes past the end of
                // the list.
                int count = Math.Min(GMAttackRecordBatchSize, records.Count - start);
                Log.EventYellow($"余烬纷争{attackName}GM操作记录汇总，发起者：{operatorGuid}，总数：{records.Count}，" +
                    $"批次：{batch + 1}/{batchCount}\n{string.Join("\n", records.GetRange(start, count))}");
            }
        }

        private static string GetGMAttackName(bool allFactions, bool focusAttack, bool decisiveFocus, bool contest)
        {
            if (contest) return allFactions ? "全军争夺" : "双方争夺";
            if (decisiveFocus) return "决战集火";
            if (focusAttack) return "攻击集火";
            return allFactions ? "全军攻城" : "己方攻城";
        }

        /// <summary>
        /// 目标城池大于0则优先攻该城池，否则自动选择可进攻的敌城。
        /// 全阵营开关控制执行当前阵营或四个阵营。
        /// </summary>
        internal async ETTask<DData> GMAttackMembersAsync(string operatorGuid, int targetCityId, bool allFactions)
        {
            if (!CanBattle())
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotInBattle);

            DData truceError = CheckTruce();
            if (truceError != null)
                return truceError;

            if (targetCityId > 0)
            {
                AreaCampWarCity targetWorldCity = self.Data.Cities.GetCity(targetCityId);
                if (targetWorldCity == null || CampWarCityConfig.IsBaseCity(targetCityId))
                    return ResponseUtil.CommonError(DLanguageKey.CampWar_CityInvalid);
            }

            // An empty operator id is allowed here so that all-factions runs can work without an
            // operator member.
            AreaCampWarMember operatorMember = string.IsNullOrEmpty(operatorGuid) ? null : self.Data.Members.GetMember(operatorGuid);
            if (!allFactions && !IsAssigned(operatorMember))
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotAssigned);

            var summary = new CampWarGMAttackSummary();

            if (allFactions)
            {
                // Rotating the starting faction by map version changes which faction gets the
                // first turn. For example, MapVersion 6 gives a start of 3 and the order 3,4,1,2.
                int startFactionId = self.MapVersion % 4 + 1;
                using (MultiTask task = MultiTask.Create())
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        // This maps i = 0..3 onto faction ids 1..4, starting at startFactionId and
                        // wrapping around. With a start of 3, i = 2 gives (3+2-1)%4+1 = 1.
                        int factionId = (startFactionId + i - 1) % 4 + 1;
                        task.Add(GMAttackFactionAsync(factionId, targetCityId, summary, true));
                    }

                    await task.Run();
                }
            }
            else
            {
                await GMAttackFactionAsync(operatorMember.FactionId, targetCityId, summary);
            }

            // In this expression operatorMember is dereferenced only when allFactions is false,
            // which means it has already passed IsAssigned.
            string scope = allFactions ? "全军" : $"阵营{operatorMember.FactionId}";
            string targetName = targetCityId > 0 ? targetCityId.ToString() : "自动";
            Log.EventYellow($"余烬纷争{scope}攻城GM指令处理完成，目标：{targetName}，处理阵营：{summary.FactionCount}，" +
                $"进攻次数：{summary.AttackCount}，占领城池：{summary.OccupiedCount}，驻防成员：{summary.GarrisonCount}");
            return new DData("factions", summary.FactionCount, "attacks", summary.AttackCount,
                "occupied", summary.OccupiedCount, "garrisoned", summary.GarrisonCount);
        }

        /// <summary>
        /// 各参与阵营轮流进攻目标城池，直到一轮下来再无进展。
        /// </summary>
        internal async ETTask<DData> GMContestAsync(string operatorGuid, int targetCityId, bool allFactions)
        {
            if (!CanBattle())
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotInBattle);

            DData truceError = CheckTruce();
            if (truceError != null)
                return truceError;

            AreaCampWarCity targetCity = self.Data.Cities.GetCity(targetCityId);
            if (targetCity == null || CampWarCityConfig.IsBaseCity(targetCityId))
                return ResponseUtil.CommonError(DLanguageKey.CampWar_CityInvalid);

            var participantFactionIds = new List<int>();
            if (allFactions)
            {
                // This uses the same rotation as the all-factions attack. The contest order
                // changes with the map version, and only factions that have members take part.
                int startFactionId = self.MapVersion % 4 + 1;
                for (int i = 0; i < 4; ++i)
                {
                    int factionId = (startFactionId + i - 1) % 4 + 1;
                    if (self.Data.Members.GetFactionMembers(factionId).Count > 0)
                        participantFactionIds.Add(factionId);
                }
            }
            else
            {
                AreaCampWarMember operatorMember = self.Data.Members.GetMember(operatorGuid);
                if (!IsAssigned(operatorMember))
                    return ResponseUtil.CommonError(DLanguageKey.CampWar_NotAssigned);
                int opponentFactionId = GetGMContestOpponentFactionId(operatorMember.FactionId, targetCity.FactionId);
                if (opponentFactionId <= 0)
                    return ResponseUtil.CommonError("当前没有可参与争夺的对方阵营");
                participantFactionIds.Add(operatorMember.FactionId);
                participantFactionIds.Add(opponentFactionId);
            }

            if (participantFactionIds.Count < 2)
                return ResponseUtil.CommonError("当前参与争夺的阵营不足两个");

            var summary = new CampWarGMAttackSummary { FactionCount = participantFactionIds.Count };
            // The loop exits only when there is no progress, battle ends or a truce starts. Each
            // round gives every participant at most one turn.
            while (CanBattle() && CheckTruce() == null)
            {
                int attackCount = summary.AttackCount;
                int occupiedCount = summary.OccupiedCount;
                int garrisonCount = summary.GarrisonCount;

                foreach (int contestFactionId in participantFactionIds)
                {
                    // The target city is fetched again before each turn, because the previous
                    // faction's turn may have changed its owner. A faction that already owns the
                    // city skips its turn.
                    targetCity = self.Data.Cities.GetCity(targetCityId);
                    if (targetCity == null || targetCity.FactionId == contestFactionId)
                        continue;
                    await GMContestFactionTurnAsync(contestFactionId, targetCityId, summary);
                    // Battle state or a truce can begin during an awaited turn, so this is checked
                    // again before the next faction acts.
                    if (!CanBattle() || CheckTruce() != null)
                        break;
                }

                // A full round in which attacks, occupations and garrisons all stay unchanged ends
                // the contest. Without this check, factions that cannot reach or take the city
                // would keep the loop spinning for as long as battle is allowed.
                if (attackCount == summary.AttackCount && occupiedCount == summary.OccupiedCount && garrisonCount == summary.GarrisonCount)
                    break;
            }

            Log.EventYellow($"余烬纷争{(allFactions ? "全军争夺" : "双方争夺")}GM指令处理完成，目标：{targetCityId}，" +
                $"处理阵营：{summary.FactionCount}，进攻次数：{summary.AttackCount}，" +
                $"占领城池：{summary.OccupiedCount}，驻防成员：{summary.GarrisonCount}");
            return new DData("factions", summary.FactionCount, "attacks", summary.AttackCount,
                "occupied", summary.OccupiedCount, "garrisoned", summary.GarrisonCount);
        }

        private int GetGMContestOpponentFactionId(int factionId, int targetFactionId)
        {
            // The city's current owner is preferred as the opponent only when it is a different
            // faction and still has members. Neutral cities (faction 0 or less) fall through to
            // the rotation.
            if (targetFactionId > 0 && targetFactionId != factionId &&
                self.Data.Members.GetFactionMembers(targetFactionId).Count > 0)
            {
                return targetFactionId;
            }

            // If the target city's owner cannot be the opponent, the first other faction with
            // members in the rotated order is picked. A return of 0 means there is no opponent.
            int startFactionId = self.MapVersion % 4 + 1;
            for (int i = 0; i < 4; ++i)
            {
                int candidateId = (startFactionId + i - 1) % 4 + 1;
                if (candidateId == factionId)
                    continue;
                if (self.Data.Members.GetFactionMembers(candidateId).Count > 0)
                    return candidateId;
            }
            return 0;
        }

        private async ETTask GMContestFactionTurnAsync(int factionId, int targetCityId,
            CampWarGMAttackSummary summary)
        {
            var members = new List<AreaCampWarMember>(self.Data.Members.GetFactionMembers(factionId));
            if (members.Count <= 0)
                return;

            List<int> path = FindGMTargetPath(factionId, targetCityId);
            if (path == null || path.Count <= 1)
            {
                Log.Warning($"余烬纷争争夺GM无法找到路线，阵营：{factionId}，目标城池：{targetCityId}");
                return;
            }

            // The path is walked hop by hop from the faction's own city. Owned hops are skipped,
            // and the walk stops as soon as the previous hop is not owned, because each attack
            // needs an owned landing city.
            for (int index = 1; index < path.Count; ++index)
            {
                AreaCampWarCity prevCity = self.Data.Cities.GetCity(path[index - 1]);
                AreaCampWarCity currentCity = self.Data.Cities.GetCity(path[index]);
                if (prevCity == null || currentCity == null || prevCity.FactionId != factionId)
                    break;
                if (currentCity.FactionId == factionId)
                    continue;
                if (!await GMAttackCityAsync(factionId, members, prevCity, currentCity,
                    summary, true, currentCity.Id == targetCityId))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 指定阵营依次集火自身集火城池，直到当前阵营占领全部集火城池。
        /// </summary>
        internal async ETTask<DData> GMAttackFocusAsync(string operatorGuid, bool decisive)
        {
            if (!CanBattle())
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotInBattle);

            DData truceError = CheckTruce();
            if (truceError != null)
                return truceError;

            AreaCampWarMember operatorMember = self.Data.Members.GetMember(operatorGuid);
            if (!IsAssigned(operatorMember))
                return ResponseUtil.CommonError(DLanguageKey.CampWar_NotAssigned);

            int factionId = operatorMember.FactionId;
            AreaCampWarFaction faction = self.Data.Factions.GetFaction(factionId);
            int[] focusCities = faction.FocusCities;
            var targetCityIds = new List<int>(focusCities.Length);
            foreach (int cityId in focusCities)
            {
                AreaCampWarCity city = self.Data.Cities.GetCity(cityId);
                if (city == null || CampWarCityConfig.IsBaseCity(cityId) || city.FactionId == factionId)
                    continue;
                targetCityIds.Add(cityId);
            }

            if (targetCityIds.Count == 0)
                return ResponseUtil.CommonError("当前阵营未设置可攻击的集火目标");

            var summary = new CampWarGMAttackSummary { FactionCount = 1 };
            var members = new List<AreaCampWarMember>(self.Data.Members.GetFactionMembers(factionId));
            int occupiedTargets = 0;
            foreach (int cityId in targetCityIds)
            {
                AreaCampWarCity city = self.Data.Cities.GetCity(cityId);
                if (city == null || city.FactionId == factionId)
                    continue;

                await GMAttackFactionTargetAsync(factionId, members, cityId, summary, false, decisive);
                city = self.Data.Cities.GetCity(cityId);
                // The focus run stops at the first target it fails to take, so later focus cities
                // are not tried.
                if (city?.FactionId != factionId)
                    break;
                ++occupiedTargets;
            }

            Log.EventYellow($"余烬纷争{(decisive ? "决战集火" : "攻击集火")}GM指令处理完成，阵营：{factionId}，集火目标：{string.Join(",", targetCityIds)}，" +
                $"已占集火目标：{occupiedTargets}，进攻次数：{summary.AttackCount}，占领城池：{summary.OccupiedCount}");
            return new DData("factions", summary.FactionCount, "targets", targetCityIds.Count, "focusOccupied", occupiedTargets,
                "attacks", summary.AttackCount, "occupied", summary.OccupiedCount, "garrisoned", summary.GarrisonCount);
        }

        private async ETTask GMAttackFactionAsync(int factionId, int targetCityId, CampWarGMAttackSummary summary, bool concurrent = false)
        {
            List<AreaCampWarMember> factionMembers = self.Data.Members.GetFactionMembers(factionId);
            if (factionMembers.Count == 0)
                return;

            // Only factions that have members are counted in the summary.
            ++summary.FactionCount;
            // Members are copied so that membership changes during awaited attacks do not alter
            // the list being used.
            var members = new List<AreaCampWarMember>(factionMembers);
            if (concurrent)
                await TimerComponent.Instance.WaitAsync(1);
            if (targetCityId > 0)
            {
                await GMAttackFactionTargetAsync(factionId, members, targetCityId, summary, concurrent);
                return;
            }

            // In auto mode the frontier list is rebuilt after every successful occupation. The
            // loop ends once a full pass over the frontiers captures nothing.
            while (CanBattle() && CheckTruce() == null)
            {
                List<CampWarGMFrontier> frontiers = GetGMFrontiers(factionId);
                bool occupied = false;
                foreach (CampWarGMFrontier frontier in frontiers)
                {
                    AreaCampWarCity landingCity = self.Data.Cities.GetCity(frontier.LandingCityId);
                    AreaCampWarCity targetCity = self.Data.Cities.GetCity(frontier.TargetCityId);
                    if (landingCity?.FactionId != factionId || targetCity == null || targetCity.FactionId == factionId)
                        continue;
                    if (!await GMAttackCityAsync(factionId, members, landingCity, targetCity, summary, concurrent))
                        continue;
                    occupied = true;
                    break;
                }

                if (!occupied)
                    return;
            }
        }

        private async ETTask GMAttackFactionTargetAsync(int factionId, List<AreaCampWarMember> members, int targetCityId,
            CampWarGMAttackSummary summary, bool concurrent, bool decisiveFocus = false)
        {
            AreaCampWarCity initialTargetCity = self.Data.Cities.GetCity(targetCityId);
            // Garrisoning happens only when the target was already owned at the start. A city
            // captured during this call is not garrisoned afterwards.
            bool shouldGarrison = initialTargetCity.FactionId == factionId;

            List<int> path = FindGMTargetPath(factionId, targetCityId);
            if (path == null || path.Count <= 1)
            {
                Log.Warning($"余烬纷争攻城GM无法找到路线，阵营：{factionId}，目标城池：{targetCityId}");
                return;
            }

            for (int index = 1; index < path.Count; ++index)
            {
                AreaCampWarCity prevCity = self.Data.Cities.GetCity(path[index - 1]);
                AreaCampWarCity currentCity = self.Data.Cities.GetCity(path[index]);
                if (prevCity == null || currentCity == null || prevCity.FactionId != factionId)
                    return;
                if (currentCity.FactionId == factionId)
                    continue;
                // The decisive exchange is used only for the final target. Cities along the way
                // are attacked normally.
                bool finalTarget = decisiveFocus && currentCity.Id == targetCityId;
                bool occupied = finalTarget
                    ? await GMDecisiveBattleCityAsync(factionId, members, prevCity, currentCity, summary)
                    : await GMAttackCityAsync(factionId, members, prevCity, currentCity, summary, concurrent);
                if (!occupied)
                    return;
            }

            AreaCampWarCity targetCity = self.Data.Cities.GetCity(targetCityId);
            if (shouldGarrison && targetCity?.FactionId == factionId)
                await GMGarrisonMembersAsync(members, targetCity, summary);
        }

        /// <summary>
        /// 集火决战由进攻方开始：攻方失败则结束，攻方胜利则由原防守阵营从相邻城池反击，直到一方失败。
        /// </summary>
        private async ETTask<bool> GMDecisiveBattleCityAsync(int originalAttackerFactionId, List<AreaCampWarMember> originalAttackers,
            AreaCampWarCity originalLandingCity, AreaCampWarCity targetCity, CampWarGMAttackSummary summary)
        {
            int attackerFactionId = originalAttackerFactionId;
            var attackers = originalAttackers;
            AreaCampWarCity landingCity = originalLandingCity;
            while (CanBattle() && CheckTruce() == null)
            {
                int defenderFactionId = targetCity.FactionId;
                // A neutral city has no defender to counter-attack, so one ordinary attack decides
                // the outcome.
                if (defenderFactionId <= 0)
                    return await GMAttackCityAsync(attackerFactionId, attackers, landingCity, targetCity, summary);

                bool attackerWon = await GMAttackCityAsync(attackerFactionId, attackers, landingCity, targetCity, summary,
                    false, true);
                // When any attacker loses, the result depends on who holds the city, so a
                // successful defence by the original attacker counts as a success.
                if (!attackerWon)
                    return targetCity.FactionId == originalAttackerFactionId;

                // The defeated owner becomes the new attacker, using its current members and an
                // adjacent owned city that can be reached.
                attackerFactionId = defenderFactionId;
                attackers = new List<AreaCampWarMember>(self.Data.Members.GetFactionMembers(attackerFactionId));
                landingCity = GetGMDecisiveLandingCity(attackerFactionId, targetCity);
                if (landingCity == null)
                    return targetCity.FactionId == originalAttackerFactionId;
            }
            return targetCity.FactionId == originalAttackerFactionId;
        }

        private AreaCampWarCity GetGMDecisiveLandingCity(int factionId, AreaCampWarCity targetCity)
        {
            var neighborIds = new List<int>(CampWarCityConfig.GetNeighborIds(targetCity.Id));
            // Neighbours are sorted so that the lowest-id owned city that can be reached is always
            // chosen, which keeps the counter-attack source deterministic.
            neighborIds.Sort();
            foreach (int cityId in neighborIds)
            {
                AreaCampWarCity city = self.Data.Cities.GetCity(cityId);
                if (city?.FactionId == factionId && CanReachFromBase(factionId, city.Id))
                    return city;
            }
            return null;
        }
    }
}
