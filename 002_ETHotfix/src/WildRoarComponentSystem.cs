/*
 * Extension methods on WildRoarComponent run a legion race that advances through timer states and
 * through player commands. A chained timer walks through Begin, per-day Wait, Apply, Play and End
 * steps, and Finish. OnTimer sends each state change to a handler. The handlers seed legion
 * entries, start the race, and at day end settle the ranks. Command handlers let roles join, exit,
 * claim and buy items, and use items that change a legion's speed. Once the current time reaches
 * JoinZoneTime (cross mode), most handlers forward to the zone server and only mirror the reply
 * locally. Otherwise all race state lives in self.Data.Legions. The methods expect this call
 * order: Init creates Data, Ready builds the timer, Unload disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;
using Log = ETModel.Log;

namespace ETHotfix
{
    public static partial class WildRoarComponentSystem
    {
        /// <summary>
        /// Offset added after the day start plus 43200 to find when reward-stage claims open. The
        /// first-claim window then lasts another 14400. Worked example: with day start D, claims
        /// open at D+57600 and the first window closes at D+72000.
        /// </summary>
        public const int RewardStage = 14400;

        /// <summary>
        /// Only reloads through Load. Data is not created here, so any method that reads self.Data
        /// needs Init to have finished first.
        /// </summary>
        public static void Awake(this WildRoarComponent self)
        {
            Load(self);
        }

        public static async ETTask Init(this WildRoarComponent self)
        {
            Load(self);

            // Data stays null until this await completes. Timer callbacks and command handlers all
            // read it, so Ready should not run before this point.
            self.Data = await GameplayDomain.Create<WildRoarData>();
        }

        public static async ETTask Unload(this WildRoarComponent self)
        {
            // The null-conditional lets Unload run even when Ready never built a timer. Clearing
            // the field lets a later Ready create a new one.
            self.Timer?.Dispose();
            self.Timer = null;
        }

        public static void Ready(this WildRoarComponent self)
        {
            // The timer must exist before RefreshTimer runs on it.
            CreateTimer(self);
            RefreshTimer(self);
        }

        /// <summary>
        /// 计时器通知事件
        /// </summary>
        private static async ETTask OnTimer(this WildRoarComponent self, ChainTimer timer)
        {
            // The switch below tests the notifying timer's state, while the day and day step are
            // read from self.Timer's state captured here. That same value is written to
            // Profile.State after the handlers finish, including their awaits.
            var lastState = self.Timer.State;
            switch (timer.State)
            {
                // Begin, Finish and Open are special nodes. Any other state carries a day number
                // and a step within that day.
                case WildRoarState.Begin:
                    OnBegin(self, timer);
                    break;
                case WildRoarState.Finish:
                    await OnFinish(self, timer);
                    break;
                // Open does no work, but the state is still saved to Profile.State below.
                case WildRoarState.Open:
                    break;
                default:
                    // Day steps run only on the local server. They are skipped in cross mode and
                    // for nodes whose time is earlier than UnlockTime.
                    if (!self.IsCross() && timer.GetNodeTime() >= self.UnlockTime)
                    {
                        // The day comes from WildRoarState.GetDay. The step is decoded with
                        // LegionWarState.GetDayStep and compared with LegionWarState's step
                        // constants.
                        var day = WildRoarState.GetDay(lastState);
                        switch (LegionWarState.GetDayStep(lastState))
                        {
                            case LegionWarState.Wait:
                                self.OnWait(timer, day);
                                break;
                            case LegionWarState.Apply:
                                self.OnSignUp(timer, day);
                                break;
                            case LegionWarState.Play:
                                self.OnPlay(timer, day);
                                break;
                            case LegionWarState.End:
                                await self.OnStop(timer, day);
                                break;
                        }
                    }
                    break;
            }

            // Profile.State gates the command handlers: join checks its day with IsPlayDay, while
            // item, data and stage handlers require WildRoarState.IsPlay on it.
            self.Data.Profile.State = lastState;
        }

        private static void OnBegin(this WildRoarComponent self, ChainTimer timer)
        {
            var profile = self.Data.Profile;
            // Version takes the cycle's start time, so a profile can be matched to the timer run
            // that produced it. Reset sets it back to 0.
            profile.Version = timer.StartTime;
            if (!self.IsCross())
            {
                self.Trace($"周起点{timer.GetNodeTimeDesc()}开始新的赛程");
            }
        }

        /// <summary>
        /// Settles the clone rank over the span from the timer's start time to the node time. In
        /// cross mode this normally returns without settling. The one exception is when
        /// JoinZoneTime equals the start of the day containing the node time, which is the first
        /// day of cross play; the local rank is then still settled.
        /// </summary>
        private static async ETTask OnFinish(this WildRoarComponent self, ChainTimer timer)
        {
            if (self.IsCross())
            {
                // This is an exact equality, so the forced settlement happens only when
                // JoinZoneTime itself holds a day-start value.
                if (self.JoinZoneTime == DateMgr.Game.GetDayStartTime(timer.GetNodeTime()))
                {
                    self.Trace($"荒野狂飙本服周结算点:今日是本服首次解锁跨服的时间，强行结算本服：{self.JoinZoneTime}，{DateMgr.Game.GetDayStartTime(timer.GetNodeTime())}");
                }
                else
                {
                    return;
                }
            }
            self.Trace($"荒野狂飙本服周结算点{timer.GetNodeTimeDesc()}开始结算{timer.StartTimeDesc}排行");
            await Api.Rank.BalanceRankAsync(RankType.WildRoarRankClone, timer.StartTime, timer.GetNodeTime());
        }

        /// <summary>
        /// Only traces, and only on a play day. Non-play days pass through silently.
        /// </summary>
        private static void OnWait(this WildRoarComponent self, ChainTimer timer, int day)
        {
            if (!self.IsPlayDay(day))
            {
                return;
            }
            self.Trace($"第{day}天{timer.GetNodeTimeDesc()}开始本服等待时间");
        }

        private static void OnSignUp(this WildRoarComponent self, ChainTimer timer, int day)
        {
            if (!self.IsPlayDay(day))
            {
                return;
            }
            self.Trace($"第{day}天{timer.GetNodeTimeDesc()}开始本服报名");
        }

        /// <summary>
        /// On a play day, every legion on this server that has no race entry yet gets one, seeded
        /// with its name, icon and dist and an empty Members list. Legions that already joined
        /// during sign-up keep their entries and members. InitLegionData then starts all entries at
        /// the scheduled node time rather than at the moment the callback runs.
        /// </summary>
        private static void OnPlay(this WildRoarComponent self, ChainTimer timer, int day)
        {
            if (!self.IsPlayDay(day))
            {
                return;
            }
            foreach (var legion in LegionComponent.Instance.Legions.Values)
            {
                var legionData = self.Data.Legions.GetLegion(legion.Guid);
                if (legionData == null)
                {
                    var newdata = new DData(12);
                    newdata.Set("name", legion.Name);
                    newdata.Set("icon", legion.Icon);
                    newdata.Set("dist", legion.Dist);
                    legionData = self.Data.Legions.New(legion.Guid, newdata) as WildRoarLegion;
                    // Members must be non-null, because CheckJoin, DownPlayer and the exit
                    // handlers read or enumerate it.
                    legionData.Members = new List<string>();
                }
            }
            self.Data.Legions.InitLegionData(timer.GetNodeTime());

            self.Trace($"第{day}天{timer.GetNodeTimeDesc()}开始本服比赛，共{self.Data.LegionCount}位军团");
        }

        private static async ETTask OnStop(this WildRoarComponent self, ChainTimer timer, int day)
        {
            if (!self.IsPlayDay(day))
            {
                return;
            }
            self.Trace($"第{day}天{timer.GetNodeTimeDesc()}结束本服比赛，共{self.Data.LegionCount}位军团");
            // The pending settlement callback is dropped before settling. This stops OnSettlement
            // from running against legion entries that TryBalanceAsync is about to clear.
            self.SettlementGuid = string.Empty;
            self.DeleteTimer();
            await self.TryBalanceAsync(timer.GetNodeTime());
        }

        /// <summary>
        /// Freezes every legion's Distance at the end time and writes two ranks per legion.
        /// WildRoarRank gets today's distance; WildRoarRankClone gets today's distance plus the
        /// legion's previous clone score. Worked example: a legion whose Distance.int_value is 120
        /// and whose prior clone score is 300 ends with 120 and 420. Legions outside the top 500
        /// records start from 0. Afterwards the legion entries are cleared and the legion and
        /// player ranks are balanced at that time.
        /// </summary>
        private static async ETTask TryBalanceAsync(this WildRoarComponent self, long time)
        {
            foreach (WildRoarLegion legion in self.Data.Legions.Values)
            {
                legion.Distance = legion.GetDistance(time);
            }

            RankRecord[] records = null;
            {
                // The records are read before any insert, so they still hold the previous totals
                // that the clone scores are built on.
                records = await Api.Rank.QueryTopRecordsAsync(RankType.WildRoarRankClone, 500);
            }

            // All legion inserts run concurrently and are awaited together. The using block
            // disposes the MultiTask once Run has completed.
            using (var task = MultiTask.Create())
            {
                foreach (WildRoarLegion legion in self.Data.Legions.Values)
                {
                    task.Add(InsertLegionRankAsync(legion, records));
                }
                await task.Run();
            }
            // Clearing happens only after every insert is done. The next OnPlay or join then
            // builds fresh entries with zero distance.
            self.Data.Legions.Clear();

            await Api.Rank.BalanceRankAsync(RankType.WildRoarRank, time, time);
            await Api.Rank.BalanceRankAsync(RankType.WildRoarPlayerRank, time, time);
        }

        /// <summary>
        /// Every trace message is logged under the single event name "WildRoarData".
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Trace(this WildRoarComponent self, string message) => Log.Event("WildRoarData", message);

        /// <summary>
        /// Returns the whole race to its initial state. It cancels the settlement timer, zeroes the
        /// profile state and version, and empties each local legion's member list. It also clears
        /// all race entries, drops the three local ranks, and then notifies the zone server.
        /// </summary>
        public static void Reset(this WildRoarComponent self, string guid)
        {
            self.SettlementGuid = string.Empty;
            self.DeleteTimer();
            self.Data.Profile.State = 0;
            self.Data.Profile.Version = 0;
            foreach (var legion in LegionComponent.Instance.Legions.Values)
            {
                // Clearing the old list before replacing it also empties it for anything still
                // holding that reference.
                legion.LegionWildRoarInfo.Members?.Clear();
                legion.LegionWildRoarInfo.Members = new List<string>();
            }
            self.Data.Legions.Clear();
            Api.Rank.Drop(RankType.WildRoarRank, 0);
            Api.Rank.Drop(RankType.WildRoarRankClone, 0);
            Api.Rank.Drop(RankType.WildRoarPlayerRank, 0);

            Api.Legion.SendZone(IMSGID.CMD_G2CS_WILDROAR_RESET, new DData());
        }

        /// <summary>
        /// Raises every legion whose YesterdayActive is 100 or less to 101. That is the smallest
        /// value that passes CheckCanJoin's greater-than-100 test, so all local legions qualify.
        /// </summary>
        public static void SetYesterdayActive(this WildRoarComponent self)
        {
            foreach (var legion in LegionComponent.Instance.Legions.Values)
            {
                if (legion.Profile.YesterdayActive <= 100)
                {
                    legion.Profile.YesterdayActive = 101;
                }
            }
        }

        /// <summary>
        /// Merges four random picks from item ids 1 to 5 into the role's legion item counts. The
        /// existing counts and the picks are summed by string key in a dictionary, then rebuilt
        /// into a new DData that replaces WildRoarItems.
        /// </summary>
        public static void GetWildRoarItem(this WildRoarComponent self, Role role)
        {
            var itemInfo = new Dictionary<string, int>();
            foreach (var pair in role.Legion.WildRoarItems)
            {
                itemInfo.AddValue(pair.Key, (int)pair.Value);
            }
            var itemIdList = new List<int> { 1, 2, 3, 4, 5 };
            var result = new DData();
            var resultAwards = new DData();
            var items = RandomX.I.SelectItemsAsDict(itemIdList, 4);
            foreach (var item in items)
            {
                itemInfo.AddValue(item.Key.ToString(), item.Value);
                resultAwards.Add(item.Key.ToString(), item.Value);
            }
            foreach (var item in itemInfo)
            {
                result.Add(item.Key, item.Value);
            }
            role.Legion.WildRoarItems = result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsPlayDay(this WildRoarComponent self, int day)
        {
            // The unlock day always counts as a play day, even when it is not listed in
            // WildRoarConfig.PlayDays.
            return day == self.UnlockDay || WildRoarConfig.PlayDays.Contains(day);
        }

        /// <summary>
        /// A time of 0 means "now". Cross mode starts at JoinZoneTime inclusive. Worked example:
        /// with JoinZoneTime 1000, a time of 999 returns false and a time of 1000 returns true.
        /// </summary>
        public static bool IsCross(this WildRoarComponent self, long time = 0)
        {
            if (time == 0)
            {
                time = DateMgr.Game.Now;
            }
            return time >= self.JoinZoneTime;
        }

        public static void DeleteTimer(this WildRoarComponent self)
        {
            // SettlementId 0 means no pending timer. Resetting the ID to 0 after removal makes
            // repeated calls do nothing.
            if (self.SettlementId != 0)
            {
                TimerComponent.Instance.Remove(self.SettlementId);
                self.SettlementId = 0;
            }
        }

        /// <summary>
        /// Runs when the settlement timer fires. It replays expired effects for the legion named in
        /// SettlementGuid, then calls RefreshTimer. ChangeNewSpeed returns without changes if that
        /// guid names no entry, for example after it was set to an empty string.
        /// </summary>
        public static void OnSettlement(this WildRoarComponent self)
        {
            self.ChangeNewSpeed(self.SettlementGuid);
            self.RefreshTimer();
        }

        public static async ETTask<DData> CMD_WILDROAR_JOIN(this WildRoarComponent self, Role role, DData args)
        {
            // Only the day in the stored state is checked, not the step. Joining is therefore
            // allowed in any step of a play day, but speed is recomputed only during Play.
            if (!self.IsPlayDay(WildRoarState.GetDay(self.Data.Profile.State)))
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Join_No_Time");
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            var legion = LegionComponent.Instance.GetZoneLegion(role.Legion.Guid);
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            if (!self.CheckCanJoin(legion))
            {
                return ResponseUtil.CommonError("Legion_WildRoar_No_Qualifying");
            }

            // The activity and power requirements apply only after server day 2. On earlier days,
            // any legion member that passes CheckCanJoin may enter.
            var day = role.Daily.ServerDay;
            role.Legion.WildRoarPlayerUseItem = false;
            if (day > 2)
            {
                var member = legion.GetMember(role.Guid);
                if (member != null)
                {
                    // A member who joined the legion at or after the day start plus 43200 is
                    // flagged, and CMD_WILDROAR_USE_ITEM then rejects their item use.
                    role.Legion.WildRoarPlayerUseItem = member.JoinTime >= DateMgr.Game.GetDayStartTime() + 43200;
                }

                if (role.Profile.LastActive < 100)
                {
                    return ResponseUtil.CommonError("Legion_WildRoar_Join_Active");
                }
                // Takes the first index whose Power1 threshold is at least the server day. If none
                // matches, the last Power2 entry is used. Worked example: with Power1 [7, 14] and
                // Power2 [a, b, c], day 10 checks b and day 20 checks c.
                var index = CommonConfig.LegionWildRoarPower2.Length - 1;
                for (var i = 0; i < CommonConfig.LegionWildRoarPower1.Length; i++)
                {
                    if (day <= CommonConfig.LegionWildRoarPower1[i])
                    {
                        index = i;
                        break;
                    }
                }
                if (role.MaxPower < CommonConfig.LegionWildRoarPower2[index])
                {
                    return ResponseUtil.CommonError("Legion_WildRoar_Join_Power");
                }
            }

            if (self.IsCross())
            {
                // In cross mode the zone server decides. Local setup through PlayerJoin runs only
                // when the reply carries "j" true. The reply, possibly null, is returned as it
                // stands.
                var data = await Api.Legion.SendZone(IMSGID.CMD_G2CS_ZONE_WILDROAR_JOIN, new DData("guid", role.Legion.Guid, "p", role.Guid, "n", legion.Name, "i", legion.Icon, "d", legion.Dist));
                if (data != null && data.QueryBoolean("j", false))
                {
                    await self.PlayerJoin(role, legion, true);
                }
                return data;
            }

            {
                // 军团数据没有，添加
                var legionData = self.Data.Legions.GetLegion(role.Legion.Guid);
                if (legionData == null)
                {
                    var newdata = new DData(3);
                    newdata.Set("name", legion.Name);
                    newdata.Set("icon", legion.Icon);
                    newdata.Set("dist", legion.Dist);
                    legionData = self.Data.Legions.New(role.Legion.Guid, newdata) as WildRoarLegion;
                    legionData.Members = new List<string>();
                }
                // A repeat join by the same role is rejected here, before JoinPlayer is
                // incremented. This keeps JoinPlayer equal to the number of joins.
                if (legionData.CheckJoin(role.Guid))
                {
                    return ResponseUtil.CommonError("Legion_WildRoar_In_Join");
                }
                legionData.Members.Add(role.Guid);
                // Assigning the same list again runs the Members setter once more after the
                // in-place change.
                legionData.Members = legionData.Members;
                legionData.JoinPlayer += 1;

                await self.PlayerJoin(role, legion, true);

                // 增加国战军团进入速度
                if (WildRoarState.IsPlay(self.Data.Profile.State))
                {
                    // Effects that expired are replayed first, so the distance is advanced
                    // piecewise to now. Only then is the speed recomputed with the new member.
                    self.ChangeNewSpeed(role.Legion.Guid);
                    self.AddPlayerChangeSpeed(legionData, DateMgr.Game.Now);
                    self.RefreshTimer();
                }
            }

            return new DData("j", true);
        }

        /// <summary>
        /// A legion needs at least one member. On the same day as UnlockTime no activity is
        /// required. On any other day YesterdayActive must exceed 100: a value of 100 fails and 101
        /// passes.
        /// </summary>
        private static bool CheckCanJoin(this WildRoarComponent self, Legion legion)
        {
            if (legion.MemberCount < 1)
            {
                return false;
            }

            if (DateMgr.Game.IsSameDay(self.UnlockTime, DateMgr.Game.Now))
            {
                return true;
            }
            if (legion.Profile.YesterdayActive <= 100)
            {
                return false;
            }

            return true;
        }

        private static async ETTask PlayerJoin(this WildRoarComponent self, Role role, Legion legion, bool isCross)
        {
            // The join is recorded on the legion's home server through SendZoneDist, which fills
            // the legion's Members and WeeklyMembers lists.
            await Api.Legion.SendZoneDist(legion.Guid, IMSGID.CMD_G2G_WILDROAR_SET_JOIN_DATE, new DData { { "l", legion.Guid }, { "p", role.Guid } });

            // First-time setup happens only when the role has no item map yet. It resets the
            // reward stage and the shop, and grants every item whose config gives a free count.
            // Max over nullable ids yields null for an empty config table, so the shop reset then
            // receives 0.
            if (role.Legion.WildRoarItems == null)
            {
                role.Legion.WildRoarRewardStage = 0;
                role.Legion.ResetWildRoarShop(WildRoarItemConfigCategory.Instance.Values.Max(c => (int?)c.Id) ?? 0);
                var items = new DData();
                foreach (var config in WildRoarItemConfigCategory.Instance.Values)
                {
                    if (config.Free > 0)
                    {
                        items.Add(config.Id.ToString(), config.Free);
                    }
                }
                role.Legion.WildRoarItems = items;
            }

            // A score held over from an earlier exit is written back into the cross or local
            // player rank, then zeroed so it cannot be restored twice.
            if (role.Legion.WildRoarPlayerScoreD > 0)
            {
                await Api.Rank.TryInsertAsync(isCross ? RankType.WildRoarCrossPlayerRank : RankType.WildRoarPlayerRank, role.Guid, role.Legion.WildRoarPlayerScoreD);
                role.Legion.WildRoarPlayerScoreD = 0;
            }
        }

        public static async ETTask ExitGame(this WildRoarComponent self, Role role, Legion legion)
        {
            // The exit is recorded on the legion's home server before any local or cross
            // bookkeeping takes place.
            await Api.Legion.SendZoneDist(legion.Guid, IMSGID.CMD_G2G_WILDROAR_SET_EXIT_DATE, new DData { { "l", legion.Guid }, { "p", role.Guid } });

            if (self.IsCross())
            {
                var result = await Api.Legion.SendZone(IMSGID.CMD_G2CS_ZONE_WILDROAR_EXIT, new DData { { "guid", role.Legion.Guid }, { "p", role.Guid } });
                // When the zone server confirms the exit, the role's cross rank score is kept in
                // WildRoarPlayerScoreD and the rank entry is deleted. PlayerJoin restores that
                // score on the next join.
                if (result.QueryBoolean("e", false))
                {
                    var crossScore = await Api.Rank.QueryAsync(RankType.WildRoarCrossPlayerRank, role.Guid);
                    role.Legion.WildRoarPlayerScoreD = crossScore != null ? crossScore.Score : 0;
                    Api.Rank.Delete(RankType.WildRoarCrossPlayerRank, role.Guid);
                }
            }
            else
            {
                var legionData = self.Data.Legions.GetLegion(role.Legion.Guid);
                if (legionData != null && legionData.Members != null)
                {
                    if (legionData.Members.Contains(role.Guid))
                    {
                        legionData.Members.Remove(role.Guid);
                        legionData.Members = legionData.Members;

                        if (self.IsPlayDay(WildRoarState.GetDay(self.Data.Profile.State)) && WildRoarState.IsPlay(self.Data.Profile.State))
                        {
                            // A downed member was already subtracted by DownPlayer. Their expiry
                            // in ChangeNewSpeedEx adds them back only while they are still a
                            // member, so skipping the decrement here keeps JoinPlayer balanced.
                            if (!self.CheckPlayerIsDown(legionData, role.Guid))
                            {
                                legionData.JoinPlayer -= 1;
                            }

                            var score = await Api.Rank.QueryAsync(RankType.WildRoarPlayerRank, role.Guid);
                            role.Legion.WildRoarPlayerScoreD = score != null ? score.Score : 0;
                            Api.Rank.Delete(RankType.WildRoarPlayerRank, role.Guid);

                            // 减少国战军团进入速度
                            self.ChangeNewSpeed(role.Legion.Guid);
                            self.AddPlayerChangeSpeed(legionData, DateMgr.Game.Now);
                            self.RefreshTimer();
                        }
                        else
                        {
                            // Outside the Play step no member can be downed, so the count drops
                            // without the down check.
                            legionData.JoinPlayer -= 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ExitGame, but it works from a role guid and the given legion instead of a
        /// Role object. The saved score is returned under "s" instead of being stored on a role.
        /// The returned DData is empty when no score path was taken.
        /// </summary>
        public static async ETTask<DData> KickoutGame(this WildRoarComponent self, string role, Legion legion)
        {
            await Api.Legion.SendZoneDist(legion.Guid, IMSGID.CMD_G2G_WILDROAR_SET_EXIT_DATE, new DData { { "l", legion.Guid }, { "p", role } });

            var score = new DData();
            if (self.IsCross())
            {
                var result = await Api.Legion.SendZone(IMSGID.CMD_G2CS_ZONE_WILDROAR_EXIT, new DData { { "guid", legion.Guid }, { "p", role } });
                if (result.QueryBoolean("e", false))
                {
                    var data = await Api.Rank.QueryAsync(RankType.WildRoarCrossPlayerRank, role);
                    score.SetLong("s", data != null ? data.Score : 0);
                    Api.Rank.Delete(RankType.WildRoarCrossPlayerRank, role);
                }
            }
            else
            {
                var legionData = self.Data.Legions.GetLegion(legion.Guid);
                if (legionData != null && legionData.Members != null)
                {
                    if (legionData.Members.Contains(role))
                    {
                        legionData.Members.Remove(role);
                        legionData.Members = legionData.Members;
                        if (self.IsPlayDay(WildRoarState.GetDay(self.Data.Profile.State)) && WildRoarState.IsPlay(self.Data.Profile.State))
                        {
                            if (!self.CheckPlayerIsDown(legionData, role))
                            {
                                legionData.JoinPlayer -= 1;
                            }

                            var data = await Api.Rank.QueryAsync(RankType.WildRoarPlayerRank, role);
                            score.SetLong("s", data != null ? data.Score : 0);
                            Api.Rank.Delete(RankType.WildRoarPlayerRank, role);

                            // 减少国战军团进入速度
                            self.ChangeNewSpeed(legion.Guid);
                            self.AddPlayerChangeSpeed(legionData, DateMgr.Game.Now);
                            self.RefreshTimer();
                        }
                        else
                        {
                            legionData.JoinPlayer -= 1;
                        }
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// Available only during the Play step. Cross mode returns the zone server's reply. Locally
        /// it returns each entry's GetData under "list", which is empty when there are no entries.
        /// </summary>
        public static async ETTask<DData> CMD_WILDROAR_GAME_DATA(this WildRoarComponent self, Role role, DData args)
        {
            if (!WildRoarState.IsPlay(self.Data.Profile.State))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (self.IsCross())
            {
                return await Api.Legion.SendZone(IMSGID.CMD_G2CS_WILDROAR_GAME_DATA, new DData());
            }

            var list = new List<DData>();
            foreach (WildRoarLegion legion in self.Data.Legions.Values)
            {
                list.Add(legion.GetData());
            }
            return new DData("list", list);
        }

        /// <summary>
        /// Allows at most two stage claims. A claim before the window opens is rejected. Inside the
        /// first window, a claim is allowed only at stage 0. Any claim at stage 2 or higher is
        /// rejected. Worked example with window start X: stage 0 at X+100 succeeds and becomes 1; a
        /// claim at X+200 is refused; at X+14400 it succeeds and becomes 2; every later claim is
        /// refused.
        /// </summary>
        public static async ETTask<DData> CMD_WILDROAR_GIT_STAGE(this WildRoarComponent self, Role role, DData args)
        {
            if (!WildRoarState.IsPlay(self.Data.Profile.State))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }

            var now = DateMgr.Game.Now;
            var starTime = DateMgr.Game.GetDayStartTime() + 43200 + RewardStage;
            var endTime = starTime + 14400;
            if (now < starTime)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Stage_No_Time");
            }

            if (now >= starTime && now < endTime && role.Legion.WildRoarRewardStage > 0)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Stage_No_Time");
            }

            if (role.Legion.WildRoarRewardStage > 1)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            role.Legion.WildRoarRewardStage += 1;


            var itemInfo = new Dictionary<string, int>();
            // A missing item map is treated as empty here, so the picks start a new map.
            if (role.Legion.WildRoarItems != null)
            {
                foreach (var pair in role.Legion.WildRoarItems)
                {
                    itemInfo.AddValue(pair.Key, (int)pair.Value);
                }
            }
            var itemIdList = new List<int> { 2, 3, 4, 5 };

            var result = new DData();
            var resultAwards = new DData();
            // Four picks from ids 2 to 5 are merged into the counts. The picks alone are returned
            // to the client under "r".
            var items = RandomX.I.SelectItemsAsDict(itemIdList, 4);
            foreach (var item in items)
            {
                itemInfo.AddValue(item.Key.ToString(), item.Value);
                resultAwards.Add(item.Key.ToString(), item.Value);
            }
            foreach (var item in itemInfo)
            {
                result.Add(item.Key, item.Value);
            }
            role.Legion.WildRoarItems = result;

            return new DData("r", resultAwards);
        }

        public static async ETTask<DData> CMD_WILDROAR_BUY_ITEM(this WildRoarComponent self, Role role, DData args)
        {
            if (!WildRoarState.IsPlay(self.Data.Profile.State))
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Join_No_Time");
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            int wildRoarId = args.QueryInt("i");
            var config = WildRoarItemConfigCategory.Instance.Get(wildRoarId);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int num = args.QueryInt("n");
            if (num <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The running purchase count plus this request may not exceed the config limit. Worked
            // example: with Limit 5 and 3 already bought, a request for 3 (total 6) is refused and
            // a request for 2 is accepted.
            if (role.Legion.GetWildRoarShop(wildRoarId) + num > config.Limit)
            {
                return ResponseUtil.CommonError("Activity_Shopout");
            }
            if (!role.CheckDiamond(config.Cost * num))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            // Diamonds are spent before the purchase count and the item map are updated.
            role.UseDiamond(config.Cost * num, "荒野狂飙");
            var itemInfo = new Dictionary<string, int>();
            if (role.Legion.WildRoarItems != null)
            {
                foreach (var pair in role.Legion.WildRoarItems)
                {
                    itemInfo.AddValue(pair.Key, (int)pair.Value);
                }
            }
            role.Legion.BuyWildRoarShop(wildRoarId, num);
            itemInfo.AddValue(wildRoarId.ToString(), num);
            var items = new DData();
            foreach (var item in itemInfo)
            {
                items.Add(item.Key, item.Value);
            }
            role.Legion.WildRoarItems = items;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Validates the play state, membership, the join-time flag, the item config and the held
        /// count. In cross mode it forwards the request and consumes the item only when the zone
        /// server replies with "j" true. Locally it picks a target by the config Type, checks the
        /// per-target use limit, consumes one item, applies the effect, refreshes the timer,
        /// broadcasts, and adds the config's Score to the role's player rank.
        /// </summary>
        public static async ETTask<DData> CMD_WILDROAR_USE_ITEM(this WildRoarComponent self, Role role, DData args)
        {
            if (!WildRoarState.IsPlay(self.Data.Profile.State))
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Join_No_Time");
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }

            if (role.Legion.WildRoarPlayerUseItem)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Join_NotItem");
            }

            var itemId = args.QueryInt("i");
            var config = WildRoarItemConfigCategory.Instance.Get(itemId);
            if (config == null || role.Legion.WildRoarItems == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Held counts are stored under string keys, so the numeric id is matched through
            // ToString.
            var haveNum = 0;
            foreach (var pair in role.Legion.WildRoarItems)
            {
                if (pair.Key == itemId.ToString())
                {
                    haveNum = (int)pair.Value;
                    break;
                }
            }
            if (haveNum <= 0)
            {
                return ResponseUtil.CommonError("Draw_NotEnough_RaceToken");
            }

            if (self.IsCross())
            {
                var data = await Api.Legion.SendZone(IMSGID.CMD_G2CS_WILDROAR_USE_ITEM, new DData { { "pg", role.Legion.Guid }, { "p", role.Guid }, { "guid", args.QueryString("guid", null) }, { "i", itemId }, { "name", role.Name } });
                if (data != null && data.QueryBoolean("j", false))
                {
                    self.UseItem(role, itemId, haveNum);
                }
                return data;
            }

            var legion = self.Data.Legions.GetLegion(role.Legion.Guid);
            // Holding the item is not enough locally. The role must also be in its legion's race
            // entry, which it enters through CMD_WILDROAR_JOIN.
            if (legion == null || !legion.CheckJoin(role.Guid))
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }

            // 使用道具
            var time = DateMgr.Game.Now;
            WildRoarLegion target = null;
            switch (config.Type)
            {
                case 1: // 集体加速
                    {
                        // Type 1 targets the current leader at this moment. It is rejected when
                        // the user's own legion is the leader.
                        target = self.Data.Legions.GetLegionTopOne(time);
                        if (target != null && legion.Guid == target.Guid)
                        {
                            return ResponseUtil.CommonError("Legion_WildRoar_Target_Chagne");
                        }
                    }
                    break;
                case 2:
                    {
                        var guid = args.QueryString("guid");
                        target = self.Data.Legions.GetLegion(guid);
                    }
                    break;
                case 3: // 群体减速
                    {
                        target = self.Data.Legions.GetLegion(role.Legion.Guid);
                    }
                    break;
                case 4: // 指定军团的玩家掉线
                    {
                        var guid = args.QueryString("guid");
                        target = self.Data.Legions.GetLegion(guid);
                        if (target != null)
                        {
                            // Type 4 needs at least one active player in the target, because
                            // DownPlayer subtracts one from JoinPlayer.
                            if (target.JoinPlayer == 0)
                            {
                                return ResponseUtil.CommonError("Legion_WildRoar_Join_No_JoinPlayer");
                            }
                        }
                    }
                    break;
            }
            // An unknown Type, or a guid that names no entry, leaves the target null and ends here
            // before anything is consumed.
            if (target == null)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_No_Target");
            }
            if (config.MaxUse > 0)
            {
                // A positive MaxUse caps how often this item can act on the same target, as
                // counted by GetItemUseUpperLimit. A MaxUse of 0 means no cap.
                if (target.GetItemUseUpperLimit(config.Id) >= config.MaxUse)
                {
                    return ResponseUtil.CommonError("Legion_WildRoar_Use_Limitation");
                }
            }

            // The item is consumed before its effect is applied, so every path after this check
            // uses up the item.
            self.UseItem(role, itemId, haveNum);

            switch (config.Type)
            {
                case 1: // 集体加速
                    self.AddBuff(role, config, target, legion);
                    break;
                case 2: // 指定加速
                    self.AddBuff(role, config, target, legion);
                    break;
                case 3: // 群体减速
                    self.AddBuff(role, config, target, legion);
                    break;
                case 4: // 指定角色掉线
                    await self.DownPlayer(role, config, target, legion);
                    break;
            }
            self.RefreshTimer();
            self.ClientResponse();

            var oldScore = await Api.Rank.QueryAsync(RankType.WildRoarPlayerRank, role.Guid);
            // The player score is a read-then-write: the config Score is added to the current rank
            // value, or to 0 if the role has no rank entry.
            await Api.Rank.TryInsertAsync(RankType.WildRoarPlayerRank, role.Guid, config.Score + (oldScore != null ? oldScore.Score : 0));

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Rebuilds the item map with one unit fewer of itemId, starting from the caller's count.
        /// When the count reaches zero the key is dropped. Worked example: a count of 3 becomes 2,
        /// and a count of 1 removes the entry.
        /// </summary>
        private static void UseItem(this WildRoarComponent self, Role role, int itemId, int haveNum)
        {
            var result = new DData();
            foreach (var pair in role.Legion.WildRoarItems)
            {
                if (pair.Key != itemId.ToString())
                {
                    result.Add(pair.Key, pair.Value);
                    continue;
                }

                haveNum--;
                if (haveNum > 0)
                {
                    result.Add(pair.Key, haveNum);
                }
            }
            role.Legion.WildRoarItems = result;
        }

        /// <summary>
        /// Buffs maps a config id string to a DData holding the total bonus a, stack count num,
        /// expiry list sq and per-stack bonus ba. A MaxUse of 0 makes the buff non-stacking: its
        /// single expiry is extended by Time (now+50 with Time 30 becomes now+80) and a stays at
        /// Value. Otherwise each use adds an expiry and a equals Value times the number of stacks.
        /// The bonuses of all buffs are summed into allSpeed.
        /// </summary>
        public static void AddBuff(this WildRoarComponent self, Role role, WildRoarItemConfig config, WildRoarLegion wildRoarLegion, WildRoarLegion meLegion)
        {
            var speedBase = config.Value;
            var buffTime = config.Time;
            var now = DateMgr.Game.Now;
            if (wildRoarLegion.Buffs == null)
            {
                wildRoarLegion.Buffs = new DData();
            }
            var newBuff = new DData();
            var isAdd = true;
            var allSpeed = (Fix64)0;
            foreach (var pair in wildRoarLegion.Buffs)
            {
                var key = int.Parse(pair.Key);
                var value = (DData)pair.Value;
                if (key == config.Id)
                {
                    isAdd = false;
                    var sq = value.QueryLongList("sq") ?? new List<long>();
                    if (config.MaxUse == 0)
                    {
                        if (sq.Count > 0)
                        {
                            sq[0] += buffTime;
                        }
                        else
                        {
                            sq.Add(now + buffTime);
                        }
                        newBuff.Add(pair.Key, new DData { { "a", speedBase }, { "num", sq.Count }, { "sq", sq }, { "ba", speedBase } });
                        allSpeed += speedBase;
                    }
                    else
                    {
                        sq.Add(now + buffTime);
                        var totalBuffSpeed = speedBase * sq.Count;
                        newBuff.Add(pair.Key, new DData { { "a", totalBuffSpeed }, { "num", sq.Count }, { "sq", sq }, { "ba", speedBase } });
                        allSpeed += totalBuffSpeed;
                    }
                }
                else
                {
                    newBuff.Add(pair.Key, value);
                    allSpeed += value.QueryFix64("a");
                }
            }
            if (isAdd)
            {
                var sq = new List<long>();
                sq.Add(now + buffTime);
                newBuff.Add(config.Id.ToString(), new DData { { "a", speedBase }, { "num", sq.Count }, { "sq", sq }, { "ba", speedBase } });
                allSpeed += speedBase;
            }
            // The distance is frozen at now using the old speed before the buffs and speed change.
            // This way the time already run keeps its earlier rate.
            wildRoarLegion.Distance = wildRoarLegion.GetDistance(now);
            wildRoarLegion.StartTime = now;
            wildRoarLegion.Buffs = newBuff;
            // The new speed is the base speed times one plus the summed bonus, rounded to one
            // decimal and never below 1. Worked example: base 10 with a bonus of 0.25 gives 12.5.
            // A bonus of -0.95 gives 0.5, which is raised to 1.
            wildRoarLegion.NewSpeed = (Fix64)MathF.Round((wildRoarLegion.GetBaseSpeed() * (1 + allSpeed)).flt_value, 1);
            if (wildRoarLegion.NewSpeed < (Fix64)1f)
            {
                wildRoarLegion.NewSpeed = (Fix64)1f;
            }

            // These logs branch on config.Id, not on Type. The target legion logs ids 1, 2 and 4;
            // the user's legion logs ids 1, 2, 4 and 5 with the id multiplied by 10.
            switch (config.Id)
            {
                case 1:
                case 2:
                case 4:
                    self.AddWildRoarItemLog(wildRoarLegion.Guid, meLegion.Name + "|" + role.Name, config.Id).Coroutine();
                    break;
            }

            switch (config.Id)
            {
                case 1:
                case 2:
                case 4:
                case 5:
                    self.AddWildRoarItemLog(meLegion.Guid, role.Name + "|" + wildRoarLegion.Name, config.Id * 10).Coroutine();
                    break;
            }
        }

        /// <summary>
        /// Chooses at random one member of the target who is not already downed and records their
        /// recovery time as now plus Time. It then subtracts one active player and re-bases the
        /// distance and speed in the same way as AddBuff. The chosen role's figure name is fetched
        /// only for the logs, which are written only for config id 3.
        /// </summary>
        public static async ETTask DownPlayer(this WildRoarComponent self, Role role, WildRoarItemConfig config, WildRoarLegion wildRoarLegion, WildRoarLegion meLegion)
        {
            var buffTime = config.Time;
            var now = DateMgr.Game.Now;
            if (wildRoarLegion.DownPlayer == null)
            {
                wildRoarLegion.DownPlayer = new DData();
            }
            var playerList = new List<string>();
            foreach (var o in wildRoarLegion.Members)
            {
                playerList.Add(o);
            }
            var newDown = new DData();
            foreach (var pair in wildRoarLegion.DownPlayer)
            {
                playerList.Remove(pair.Key);
                newDown.Add(pair.Key, pair.Value);
            }
            var key = RandomX.I.SelectItem(playerList);
            newDown.Add(key, now + buffTime);
            wildRoarLegion.DownPlayer = newDown;
            wildRoarLegion.JoinPlayer -= 1;
            wildRoarLegion.Distance = wildRoarLegion.GetDistance(now);
            wildRoarLegion.StartTime = now;
            wildRoarLegion.NewSpeed = (Fix64)MathF.Round((wildRoarLegion.GetBaseSpeed() * (1 + wildRoarLegion.GetBuffAdd())).flt_value, 1);
            if (wildRoarLegion.NewSpeed < (Fix64)1f)
            {
                wildRoarLegion.NewSpeed = (Fix64)1f;
            }

            var figureData = await Api.Figure.GetAsync(key);

            switch (config.Id)
            {
                case 3:
                    self.AddWildRoarItemLog(wildRoarLegion.Guid, meLegion.Name + "|" + role.Name + "|" + (figureData?.QueryString("n") ?? string.Empty), config.Id).Coroutine();
                    break;
            }

            switch (config.Id)
            {
                case 3:
                    self.AddWildRoarItemLog(meLegion.Guid, role.Name + "|" + wildRoarLegion.Name + "|" + (figureData?.QueryString("n") ?? string.Empty), config.Id * 10).Coroutine();
                    break;
            }
        }

        /// <summary>
        /// Downed players are keys of DownPlayer. The method returns false for a null entry or when
        /// no one has been downed.
        /// </summary>
        public static bool CheckPlayerIsDown(this WildRoarComponent self, WildRoarLegion wildRoarLegion, string guid)
        {
            if (wildRoarLegion == null || wildRoarLegion.DownPlayer == null)
            {
                return false;
            }
            foreach (var pair in wildRoarLegion.DownPlayer)
            {
                if (pair.Key == guid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every buff expiry and down recovery in this legion that is already due. These
        /// are sorted with a key built from (int)time and replayed one by one through
        /// ChangeNewSpeedEx. Each expiry therefore advances the distance at the rate in force up to
        /// that moment. Worked example: a buff due at 100 and a recovery due at 130, with now at
        /// 150 and processed as 100 then 130, give two re-based segments. Clients are notified only
        /// if something was due.
        /// </summary>
        public static void ChangeNewSpeed(this WildRoarComponent self, string guid)
        {
            var legion = self.Data.Legions.GetLegion(guid);
            if (legion == null)
            {
                return;
            }
            var now = DateMgr.Game.Now;
            var times = new List<long>();
            if (legion.Buffs != null)
            {
                foreach (var pair in legion.Buffs)
                {
                    var value = (DData)pair.Value;
                    var sq = value.QueryLongList("sq");
                    foreach (var time in sq)
                    {
                        if (time <= now)
                        {
                            times.Add(time);
                        }
                    }
                }
            }
            if (legion.DownPlayer != null)
            {
                foreach (var pair in legion.DownPlayer)
                {
                    var value = (long)pair.Value;
                    if (value <= now)
                    {
                        times.Add(value);
                    }
                }
            }
            if (times.Count > 0)
            {
                times.SortQ(a =>
                {
                    ulong sortValue = 0UL;
                    SortHelper.SetSortValueBits(ref sortValue, 0, 31, (int)a);
                    return sortValue;
                }, true);
                foreach (var time in times)
                {
                    self.ChangeNewSpeedEx(legion, time);
                }
                self.ClientResponse();
            }
        }

        /// <summary>
        /// Removes buff expiries at or before the given time and drops any buff with no stacks
        /// left. Each surviving buff's bonus becomes ba times the stacks left: a buff with ba 0.1
        /// and sq [100, 200] at time 150 keeps [200] and a = 0.1. The distance and speed are
        /// re-based at the given time, not at now.
        /// </summary>
        public static void ChangeNewSpeedEx(this WildRoarComponent self, WildRoarLegion wildRoarLegion, long time)
        {
            var allBuffSpeed = (Fix64)0;
            if (wildRoarLegion.Buffs != null)
            {
                var newBuff = new DData();
                foreach (var pair in wildRoarLegion.Buffs)
                {
                    var value = (DData)pair.Value;
                    var sq = value.QueryLongList("sq");
                    var newSq = new List<long>();
                    foreach (var m in sq)
                    {
                        if (m > time)
                        {
                            newSq.Add(m);
                        }
                    }
                    if (newSq.Count > 0)
                    {
                        var speedBase = value.QueryFix64("ba");
                        var newBuffSpeed = speedBase * newSq.Count;
                        newBuff.Add(pair.Key, new DData { { "a", newBuffSpeed }, { "num", newSq.Count }, { "sq", newSq }, { "ba", speedBase } });
                        allBuffSpeed += newBuffSpeed;
                    }
                }
                wildRoarLegion.Buffs = newBuff;
            }

            if (wildRoarLegion.DownPlayer != null)
            {
                var newDown = new DData();
                foreach (var pair in wildRoarLegion.DownPlayer)
                {
                    var value = (long)pair.Value;
                    if (value <= time)
                    {
                        // A recovered player counts again only while still a member. An exit
                        // during the down period already left JoinPlayer untouched.
                        if (wildRoarLegion.Members.Contains(pair.Key))
                        {
                            wildRoarLegion.JoinPlayer += 1;
                        }
                        continue;
                    }
                    newDown.Add(pair.Key, pair.Value);
                }
                wildRoarLegion.DownPlayer = newDown;
            }

            wildRoarLegion.Distance = wildRoarLegion.GetDistance(time);
            wildRoarLegion.StartTime = time;
            wildRoarLegion.NewSpeed = (Fix64)MathF.Round((wildRoarLegion.GetBaseSpeed() * (1 + wildRoarLegion.GetBuffAdd())).flt_value, 1);
            if (wildRoarLegion.NewSpeed < (Fix64)1f)
            {
                wildRoarLegion.NewSpeed = (Fix64)1f;
            }
        }

        /// <summary>
        /// Re-bases the distance at the given time and recomputes the speed from the current entry
        /// data, for example after JoinPlayer has changed. A null entry is ignored.
        /// </summary>
        public static void AddPlayerChangeSpeed(this WildRoarComponent self, WildRoarLegion wildRoarLegion, long time)
        {
            if (wildRoarLegion == null)
            {
                return;
            }

            wildRoarLegion.Distance = wildRoarLegion.GetDistance(time);
            wildRoarLegion.StartTime = time;
            wildRoarLegion.NewSpeed = (Fix64)MathF.Round((wildRoarLegion.GetBaseSpeed() * (1 + wildRoarLegion.GetBuffAdd())).flt_value, 1);
            if (wildRoarLegion.NewSpeed < (Fix64)1f)
            {
                wildRoarLegion.NewSpeed = (Fix64)1f;
            }

            self.ClientResponse();
        }

        /// <summary>
        /// Runs on the legion's home server. It adds the role to the legion's Members and
        /// WeeklyMembers lists, creating either list when missing and skipping roles already
        /// present.
        /// </summary>
        public static async ETTask<DData> CMD_G2G_WILDROAR_SET_JOIN_DATE(this WildRoarComponent self, DData data)
        {
            var legionGuid = data.QueryString("l");
            var roleGuid = data.QueryString("p");
            var legion = LegionComponent.Instance.GetZoneLegion(legionGuid);
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }

            if (legion.LegionWildRoarInfo.Members == null)
            {
                legion.LegionWildRoarInfo.Members = new List<string>();
            }
            if (!legion.LegionWildRoarInfo.Members.Contains(roleGuid))
            {
                legion.LegionWildRoarInfo.Members.Add(roleGuid);
                legion.LegionWildRoarInfo.Members = legion.LegionWildRoarInfo.Members;
            }

            if (legion.LegionWildRoarInfo.WeeklyMembers == null)
            {
                legion.LegionWildRoarInfo.WeeklyMembers = new List<string>();
            }
            if (!legion.LegionWildRoarInfo.WeeklyMembers.Contains(roleGuid))
            {
                legion.LegionWildRoarInfo.WeeklyMembers.Add(roleGuid);
                legion.LegionWildRoarInfo.WeeklyMembers = legion.LegionWildRoarInfo.WeeklyMembers;
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Batch version sent from the cross server. It takes the legion from "guid" and the roles
        /// from "l", adds each role to both lists as in the single-role handler, and pushes a
        /// WildRoarPlayerExit message to each role through roleGuid.UID().
        /// </summary>
        public static async ETTask<DData> MSG_CS2G_WILDROAR_SET_JOIN_DATE(this WildRoarComponent self, DData data)
        {
            var legionGuid = data.QueryString("guid");
            var legion = LegionComponent.Instance.GetZoneLegion(legionGuid);
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            var roleList = data.QueryStringList("l");
            if (roleList != null && roleList.Count > 0)
            {
                foreach (var roleGuid in roleList)
                {
                    if (legion.LegionWildRoarInfo.Members == null)
                    {
                        legion.LegionWildRoarInfo.Members = new List<string>();
                    }
                    if (!legion.LegionWildRoarInfo.Members.Contains(roleGuid))
                    {
                        legion.LegionWildRoarInfo.Members.Add(roleGuid);
                        legion.LegionWildRoarInfo.Members = legion.LegionWildRoarInfo.Members;
                    }

                    if (legion.LegionWildRoarInfo.WeeklyMembers == null)
                    {
                        legion.LegionWildRoarInfo.WeeklyMembers = new List<string>();
                    }
                    if (!legion.LegionWildRoarInfo.WeeklyMembers.Contains(roleGuid))
                    {
                        legion.LegionWildRoarInfo.WeeklyMembers.Add(roleGuid);
                        legion.LegionWildRoarInfo.WeeklyMembers = legion.LegionWildRoarInfo.WeeklyMembers;
                    }
                    PlayerComponent.Instance.Push(roleGuid.UID(), "WildRoarPlayerExit", new DData());
                }
            }
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_WILDROAR_SET_EXIT_DATE(this WildRoarComponent self, DData data)
        {
            var legionGuid = data.QueryString("l");
            var roleGuid = data.QueryString("p");
            var legion = LegionComponent.Instance.GetZoneLegion(legionGuid);
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }

            if (legion.LegionWildRoarInfo.Members != null)
            {
                // List.Remove on an absent guid returns false and leaves the list unchanged, so a
                // repeated exit causes no error.
                legion.LegionWildRoarInfo.Members.Remove(roleGuid);
                legion.LegionWildRoarInfo.Members = legion.LegionWildRoarInfo.Members;
            }
            if (legion.LegionWildRoarInfo.WeeklyMembers != null)
            {
                legion.LegionWildRoarInfo.WeeklyMembers.Remove(roleGuid);
                legion.LegionWildRoarInfo.WeeklyMembers = legion.LegionWildRoarInfo.WeeklyMembers;
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Broadcasts an empty update message to each listed legion that exists on this server. A
        /// null payload or missing list returns success without doing anything.
        /// </summary>
        public static async ETTask<DData> MSG_CS2G_WILDROAR_CLIENT(this WildRoarComponent self, DData data)
        {
            if (data == null)
            {
                return ResponseUtil.Success;
            }
            var legionList = data.QueryStringList("l");
            if (legionList != null)
            {
                foreach (var legionGuid in legionList)
                {
                    var legion = LegionComponent.Instance.GetZoneLegion(legionGuid);
                    if (legion != null)
                    {
                        legion.Broadcast(MSGID.MSG_LEGION_WILDROAD_UPDATE, new DData());
                    }
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Sends the same empty update message to every legion in the race data that exists on this
        /// server. The broadcast carries no race state.
        /// </summary>
        public static void ClientResponse(this WildRoarComponent self)
        {
            foreach (var item in self.Data.Legions.Values)
            {
                var wildRoarLegion = (WildRoarLegion)item;
                var legion = LegionComponent.Instance.GetZoneLegion(wildRoarLegion.Guid);
                if (legion != null)
                {
                    legion.Broadcast(MSGID.MSG_LEGION_WILDROAD_UPDATE, new DData());
                }
            }
        }

        /// <summary>
        /// Answers the cross server with the guids of local legions that pass CheckCanJoin. Outside
        /// cross mode the list is empty.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_WILDROAR_JOIN_ALL(this WildRoarComponent self, DData data)
        {
            var listw = new List<string>();
            if (self.IsCross())
            {
                foreach (var legion in LegionComponent.Instance.Legions.Values)
                {
                    if (!self.CheckCanJoin(legion))
                    {
                        continue;
                    }
                    listw.Add(legion.Guid);
                }
            }
            return new DData("l", listw);
        }

        /// <summary>
        /// Returns clone rank scores only in the week containing JoinZoneTime and only in cross
        /// mode, on a specific day. If the join day of week was 4 or 6, that day must be today. If
        /// it was 3 or 5, today must be the following day. Only positive scores of legions that
        /// exist locally are returned under "data"; otherwise the reply is an empty DData.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_WILDROAR_INHERIT(this WildRoarComponent self, DData data)
        {
            if (DateMgr.Game.GetWeekStartTime() == DateMgr.Game.GetWeekStartTime(self.JoinZoneTime))
            {
                if (self.IsCross())
                {
                    var day = DateMgr.Game.GetDayOfWeek();
                    var lastDay = DateMgr.Game.GetDayOfWeek(self.JoinZoneTime);
                    var flag = false;
                    if (lastDay == 4 || lastDay == 6)
                    {
                        if (day == lastDay)
                        {
                            flag = true;
                        }
                    }
                    if (lastDay == 3 || lastDay == 5)
                    {
                        if (day == lastDay + 1)
                        {
                            flag = true;
                        }
                    }
                    if (flag)
                    {
                        var records = await Api.Rank.QueryTopRecordsAsync(RankType.WildRoarRankClone, 500);
                        if (records != null)
                        {
                            var newData = new Dictionary<string, long>();
                            foreach (var r in records)
                            {
                                if (r.Score > 0 && LegionComponent.Instance.Exists(r.Guid))
                                {
                                    newData[r.Guid] = r.Score;
                                }
                            }
                            if (newData.Count > 0)
                            {
                                return new DData("data", newData);
                            }
                        }
                    }
                }
            }
            return new DData();
        }

        /// <summary>
        /// Writes a log line on the legion if this server knows it, and otherwise does nothing.
        /// Callers start it with Coroutine and do not await it.
        /// </summary>
        public static async ETTask<DData> AddWildRoarItemLog(this WildRoarComponent self, string guid, string des, int tempId)
        {
            var legion = LegionComponent.Instance.GetLegion(guid);
            legion?.RecordWildRoar(des, tempId);
            return ResponseUtil.Success;
        }

        internal static async ETTask InsertLegionRankAsync(WildRoarLegion legion, RankRecord[] records)
        {
            // Distance is reduced to its int_value before ranking. The clone rank then adds the
            // legion's previous clone score on top.
            int activeValue = legion.Distance.int_value;
            await Api.Rank.TryInsertAsync(RankType.WildRoarRank, legion.Guid, activeValue);
            await Api.Rank.TryInsertAsync(RankType.WildRoarRankClone, legion.Guid, activeValue + GetRecordScore(records, legion.Guid));
        }

        /// <summary>
        /// Linear search through the records. It returns 0 when the records are null or the guid is
        /// not among them, so such a legion starts from no carried score.
        /// </summary>
        internal static long GetRecordScore(RankRecord[] records, string guid)
        {
            if (records != null)
            {
                foreach (var record in records)
                {
                    if (guid == record.Guid)
                    {
                        return record.Score;
                    }
                }
            }
            return 0;
        }
    }
}
