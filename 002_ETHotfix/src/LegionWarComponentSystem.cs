/*
 * Runs a legion war on one game server and handles its player commands. OnTimer reads the chain
 * timer's state and hands control to a step handler: OnBegin, the daily
 * OnMatch/OnPrepare/OnWarPlay/OnWarStop/OnBalance, or the weekly OnFinish. In local mode this
 * server pairs teams, settles battles and pays out from its own Data (Profile, Teams, Scores).
 * Once time reaches JoinZoneTime (IsCross), player commands and battle results are sent to the
 * zone service through Api.Legion command numbers, and the zone calls back through the CMD_CS2G_*
 * and MSG_CS2G_* handlers at the end. Open battles are kept in Battles and Player2Battles:
 * BeginBattle adds them, and FinishBattle/BalanceBattle remove and settle them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static partial class LegionWarComponentSystem
    {
        /// <summary>
        /// Only calls Load; Data is assigned in Init, not here.
        /// </summary>
        public static void Awake(this LegionWarComponent self)
        {
            self.Load();
        }

        /// <summary>
        /// Load runs first, and Data is set only after the awaited GameplayDomain.Create finishes,
        /// so nothing may read self.Data before this task completes.
        /// </summary>
        public static async ETTask Init(this LegionWarComponent self)
        {
            self.Load();
            self.Data = await GameplayDomain.Create<LegionWar>();
        }

        /// <summary>
        /// Settles every open battle before the timer is disposed. Because each battle is passed
        /// with no record, BalanceBattle only removes it and returns, so open battles are dropped
        /// without scores or log entries.
        /// </summary>
        public static async ETTask Unload(this LegionWarComponent self)
        {
            if (self.Battles.Count > 0)
            {
                // The array copy is needed: BalanceBattle removes its battle from Battles first,
                // and enumerating the live Values while that happens would fail.
                var battles = self.Battles.Values.ToArray();
                // All settlements run together inside the MultiTask, which the using declaration
                // disposes when the method returns.
                using var multiTask = MultiTask.Create();
                foreach(var battle in battles)
                {
                    multiTask.Add(self.BalanceBattle(battle));
                }
                await multiTask.Run();
            }
            // The timer is disposed only after the settlements are awaited, so the battles are
            // cleared while the timer still exists.
            self.Timer?.Dispose();
            self.Timer = null;
        }

        /// <summary>
        /// Timer creation is left to this call, so no timer callbacks fire between Init and Ready.
        /// </summary>
        public static void Ready(this LegionWarComponent self)
        {
            self.CreateTimer();
        }

        /// <summary>
        /// oldState is read from the component's own timer and state from the timer that fired. Day
        /// and step are decoded from oldState, but which of the five steps runs is chosen from it
        /// only when state is neither 0, 1 nor 2.
        /// </summary>
        private static async ETTask OnTimer(this LegionWarComponent self, ChainTimer timer)
        {
            var oldState = self.Timer.State;
            var state = timer.State;
            switch(state)
            {
                // State 1 starts a new week; see OnBegin.
                case 1:
                    self.OnBegin(timer);
                    break;
                case 2: // 赛程结束
                    await self.OnFinish(timer);
                    break;
                case 0: // 赛程未开始
                    break;
                default: // 赛程中
                    // In cross mode no daily step runs here; matching and daily settlement reach
                    // this server through CMD_CS2G_ZONE_LEGIONWAR_MATCH and
                    // CMD_CS2G_ZONE_LEGIONWAR_BALANCE. Before UnlockTime the daily steps are
                    // skipped too.
                    if(!self.IsCross() && timer.GetNodeTime() >= self.UnlockTime)
                    {
                        // Day and step are both packed into oldState; GetDayState(day, 5) in
                        // OnMatch builds the same kind of value for step 5, the settlement step.
                        int day = LegionWarState.GetDay(oldState);
                        switch (LegionWarState.GetDayStep(oldState))
                        {
                            case 1: // 匹配敌人
                                await self.OnMatch(timer, day);
                                break;
                            case 2: // 备战阶段
                                self.OnPrepare(timer, day);
                                break;
                            case 3: // 对抗战开始
                                self.OnWarPlay(timer, day);
                                break;
                            case 4: // 对抗战暂停
                                self.OnWarStop(timer, day);
                                break;
                            case 5: // 结算
                                await self.OnBalance(timer, day);
                                break;
                        }
                    }
                    break;
            }
            // This runs after every branch, so Profile.State ends equal to the timer state read on
            // entry, even after OnBegin stored timer.State. IsValid reads this value to decide
            // whether battles may start or settle.
            self.Data.Profile.State = oldState;
        }

        /// <summary>
        /// Version is set to the week's StartTime, and the weekly Scores are cleared so the new
        /// week's ranking and match scores start from zero.
        /// </summary>
        private static void OnBegin(this LegionWarComponent self, ChainTimer timer)
        {
            var profile = self.Data.Profile;
            profile.Version = timer.StartTime;
            profile.State = timer.State;

            self.Data.Scores.Clear();
            if (!self.IsCross())
            {
                // Cross servers do not trace the new week, but Version, State and Scores are still
                // reset for them.
                self.Trace($"周起点{timer.GetNodeTimeDesc()}开始新的赛程");
            }
        }

        /// <summary>
        /// Pairs the joined teams for one play day. On a non-play day it returns before Teams is
        /// cleared, so the previous pairing stays in place.
        /// </summary>
        private static async ETTask OnMatch(this LegionWarComponent self, ChainTimer timer, int day)
        {
            if (!self.IsPlayDay(day))
            {
                return;
            }
            self.Trace($"第{day}天{timer.GetNodeTimeDesc()}开启匹配");

            // Every day's match rebuilds Teams from scratch; legions that fail TryJoinWar today
            // drop out even if they joined before.
            self.Data.Teams.Clear();
            if(SingleComponent<LegionComponent>.Instance.Legions.Count > 0)
            {
                // Each joining legion gets the time of this same day's step 5 (settlement) as its
                // BalanceTime.
                long stateTime = timer.GetStateTime(LegionWarState.GetDayState(day, 5));
                // isFirst is true when matching happens on the same game day as UnlockTime. It
                // lets TryJoinWar waive the rule on how long a member must have been in the
                // legion.
                var isFirst = DateMgr.Game.IsSameDay(self.UnlockTime, timer.GetNodeTime());

                foreach(var legion in SingleComponent<LegionComponent>.Instance.Legions)
                {
                    var data = self.TryJoinWar(legion.Value, stateTime, isFirst);
                    if(data != null)
                    {
                        self.Data.Teams.New(legion.Key, data);
                    }
                }

                var teams = self.Data.Teams;
                if(teams.Count > 0)
                {
                    // MatchScore is recalculated for all teams first; RefreshMatch then rebuilds
                    // MatchList, and the loop below pairs neighbouring entries in it.
                    self.CalcTeamMatchScore();
                    teams.RefreshMatch();
                    var teamList = teams.MatchList;
                    int m = teamList.Count;
                    // With an odd count the last entry gets a bye. For example, with 5 teams,
                    // entries 0–1 and 2–3 are paired and entry 4 gets an empty enemy and no
                    // robots.
                    if((m & 1) != 0) // 奇数
                    {
                        m--;
                        SetEnmey(teamList[m], string.Empty, 0);
                    }
                    for(int i = 0; i < m; i += 2)
                    {
                        var team1 = teamList[i];
                        var team2 = teamList[i + 1];
                        // Each side gets robot points equal to how many members it is short of its
                        // rival. With 8 and 12 members, team1 gets 12 − 8 = 4 robots, and team2's
                        // −4 creates none because CreateRobotPoint ignores counts of zero or less.
                        SetEnmey(team1, team2.Guid, team2.MemberCount - team1.MemberCount);
                        SetEnmey(team2, team1.Guid, team1.MemberCount - team2.MemberCount);
                    }
                }
            }
            
            // The count traced here is Teams.Count, which is 0 when no legion exists or none
            // joined.
            self.Trace($"第{day}天{timer.GetNodeTimeDesc()}匹配完成，共{self.Data.Teams.Count}支队伍");
        }

        /// <summary>
        /// Preparing, war start and war stop only trace on play days. The phase itself is recorded
        /// through Profile.State at the end of OnTimer, and IsValid checks it when players start
        /// battles.
        /// </summary>
        private static void OnPrepare(this LegionWarComponent self, ChainTimer timer, int day)
        {
            if(self.IsPlayDay(day))
            {
                self.Trace($"第{day}天{timer.GetNodeTimeDesc()}进入备战，共{self.Data.TeamCount}支队伍");
            }
        }

        private static void OnWarPlay(this LegionWarComponent self, ChainTimer timer, int day)
        {
            if (self.IsPlayDay(day))
            {
                self.Trace($"第{day}天{timer.GetNodeTimeDesc()}开始对抗战，共{self.Data.TeamCount}支队伍");
            }
        }

        private static void OnWarStop(this LegionWarComponent self, ChainTimer timer, int day)
        {
            if(self.IsPlayDay(day))
            {
                self.Trace($"第{day}天{timer.GetNodeTimeDesc()}结束对抗战，共{self.Data.TeamCount}支队伍");
            }
        }

        /// <summary>
        /// Passes the timer node time so TryBalance stamps results with the scheduled settlement
        /// time rather than the current time.
        /// </summary>
        private static async ETTask OnBalance(this LegionWarComponent self, ChainTimer timer, int day)
        {
            if(self.IsPlayDay(day))
            {
                self.Trace($"第{day}天{timer.GetNodeTimeDesc()}进行结算，共{self.Data.TeamCount}支队伍");
                // TryBalance runs synchronously; it is not awaited.
                self.TryBalance(timer.GetNodeTime());
            }
        }

        /// <summary>
        /// Pays the weekly ranking rewards. It skips weeks that started at or after JoinZoneTime,
        /// which belong to cross mode, and weeks with no recorded Scores.
        /// </summary>
        private static async ETTask OnFinish(this LegionWarComponent self, ChainTimer timer)
        {
            if(timer.StartTime >= self.JoinZoneTime || self.Data.Scores.IsEmpty)
            {
                return;
            }
            self.Trace($"周结算点{timer.GetNodeTimeDesc()}开始结算{timer.StartTimeDesc}排行");
            // 这两行不能调换
            var list = await Api.Rank.QueryRecordsAsync(20, 1, 16, timer.StartTime);
            if (list != null)
            {
                DoBonusWeekly(list, timer.GetNodeTime());
            }
            // When the rank query returns null, no rewards are paid and the trace reports 0
            // legions.
            self.Trace($"周结算点{timer.GetNodeTimeDesc()}完成结算{timer.StartTimeDesc}排行，共{list?.Length ?? 0}个军团");
        }

        /// <summary>
        /// The unlock day always counts as a play day, even when it is not listed in
        /// LegionWarConfig.PlayDays.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsPlayDay(this LegionWarComponent self, int day)
        {
            return day == self.UnlockDay || LegionWarConfig.PlayDays.Contains(day);
        }

        /// <summary>
        /// True on a non-play day, or when the server has no legions at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool ShouldSkip(this LegionWarComponent self, int day)
        {
            return !self.IsPlayDay(day) || SingleComponent<LegionComponent>.Instance.Legions.Count == 0;
        }

        /// <summary>
        /// Every trace goes to the event log under the LegionWar category.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Trace(this LegionWarComponent self, string message)
        {
            Log.Event(nameof(LegionWar), message);
        }

        /// <summary>
        /// 准备备战数据
        /// </summary>
        private static DData TryJoinWar(this LegionWarComponent self, Legion legion, long balanceTime, bool isFirst = false)
        {
            // Every legion passed in first has its daily war fields and points wiped, whether or
            // not it joins. A legion joins when the check is skipped, or when it has at least one
            // member and YesterdayActive above 100. Each member is added only if their join age is
            // at least 86400 (waived on the first day) and their offline time is under 259200, so
            // the offline limit is three times the join-age limit. Returns the team data, or null
            // after adding one to MissTimes.
            bool skipJoinCheck = self.SkipMatchCheck;
            // 刷新军团战数据
            legion.LegionWar.Score = 0;
            legion.LegionWar.IsBalance = false;
            legion.LegionWar.BalanceTime = 0L;
            legion.LegionWar.BalanceReward = null;
            legion.LegionWar.Bye = false;
            legion.Points.Clear();

            DData data = null;
            // Because the reset above comes first, legions that fail this check still start the
            // day with no points, score 0 and no bye.
            if (skipJoinCheck || (legion.MemberCount >= 1 && legion.Profile.YesterdayActive > 100)) //军团成员在1人以上且昨日军团活跃大于100分的军团
            {
                int nowDate = DateMgr.Game.Now;
                const int offlineTimeMax = 259200; // 最大离线时间
                List<KeyValuePair<string, long>> list = null;
                foreach (LegionMember member in legion.Members.Values)
                {
                    // With skipJoinCheck every member qualifies, whatever their join age or
                    // offline time.
                    if (skipJoinCheck || ((isFirst || nowDate - member.JoinTime >= 86400L) && member.GetOfflineTimeAgo(nowDate) < offlineTimeMax))
                    {
                        // The list is created only when the first member qualifies, so a null list
                        // means nobody qualified.
                        list ??= new List<KeyValuePair<string, long>>();
                        list.Add(new KeyValuePair<string, long>(member.Guid, member.Power));
                    }
                }
                if (list != null)
                {
                    if (list.Count >= 1 || skipJoinCheck)   //人数不少于1人
                    {
                        // Members are ordered by power before points are created. RobotPower takes
                        // the power of the last entry in that order, and point ids 1..n follow the
                        // same order.
                        list.SortQ(_ => (ulong)_.Value);
                        legion.LegionWar.MissTimes = 0;
                        legion.LegionWar.BalanceTime = balanceTime;
                        // Robot points made later by CreateRobotPoint copy this RobotPower value.
                        legion.LegionWar.RobotPower = list[list.Count - 1].Value;
                        int seed = 0;
                        foreach(var kv in list)
                        {
                            legion.CreateNewPoint(++seed, kv.Key, nowDate, kv.Value, false);
                        }

                        // The team's member count is the number of qualifying members, not
                        // legion.MemberCount. This count drives robot padding in OnMatch.
                        data = BuildWarTeam(legion, list.Count);
                    }
                }
            }
            if (data == null)
            {
                // MissTimes keeps growing for each day the legion fails to join; it is set back to
                // 0 only when a team is built.
                legion.LegionWar.MissTimes++;
            }
            return data;
        }

        /// <summary>
        /// Packs the team summary. Keys p1 to p4 hold the qualifying-member count, the legion's
        /// member power, its total activity and its three-day activity; name, icon, dist and level
        /// are copied from the legion.
        /// </summary>
        private static DData BuildWarTeam(Legion self, int memberCount)
        {
            var data = new DData(11);
            data.Set("name", self.Name);
            data.Set("icon", self.Icon);
            data.Set("dist", self.Dist);
            data.Set("level", self.Level);
            data.Set("p1", memberCount);
            data.Set("p2", self.GetMemberPower());
            data.Set("p3", self.GetTotalActive());
            data.Set("p4", self.GetThreeDayActive());
            return data;
        }

        /// <summary>
        /// An empty enemy guid marks the team's legion as having a bye. Robot points are then added
        /// as CreateRobotPoint allows.
        /// </summary>
        private static void SetEnmey(LegionWarTeam team, string ememy, int robotCount)
        {
            team.Enemy = ememy;
            var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, team.Guid);
            legion.LegionWar.Bye = string.IsNullOrEmpty(ememy);
            CreateRobotPoint(legion, robotCount);
        }

        /// <summary>
        /// Adds up to robotCount robot points, but never lets a legion hold more than 20 points.
        /// For example, with 17 existing points and robotCount 5, max = min(3, 5) = 3, and robots
        /// get ids 18, 19 and 20 with the legion's RobotPower. When result is given, each robot is
        /// also dumped under its point guid, with the owning legion's guid in p10.
        /// </summary>
        private static void CreateRobotPoint(Legion legion, int robotCount, DData result = null)
        {
            if(robotCount > 0)
            {
                int max = Math.Min(20 - legion.Points.Count, robotCount);
                if(max > 0)
                {
                    int nowDate = DateMgr.Game.Now;
                    var seed = legion.Points.Count;
                    var robotPower = legion.LegionWar.RobotPower;
                    for (int i = 1; i <= max; i++)
                    {
                        var point = legion.CreateNewPoint(seed + i, string.Empty, nowDate, robotPower, true);
                        if(result != null)
                        {
                            var dump = point.Dump(1);
                            dump.Set("p10", legion.Guid);
                            result.Set(point.Guid, dump);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 尝试结算
        /// </summary>
        public static void TryBalance(this LegionWarComponent self, long time = 0L)
        {
            // A time of 0 or less means the current game time. Pairs are read as neighbouring
            // MatchList entries, just as OnMatch assigned enemies, and an odd last entry is
            // settled as a bye.
            if(time <= 0L)
            {
                time = DateMgr.Game.Now;
            }
            self.Data.Teams.RefreshMatch();
            var teamList = self.Data.Teams.MatchList;
            if(teamList.Count > 0)
            {
                int max = teamList.Count;
                int type;
                if((max & 1) != 0) // 奇数
                {
                    max--;
                    var team = teamList[max];
                    // A bye is worth 10 team points through AddTeamScore, and the legion also gets
                    // its bye settlement.
                    type = 10;
                    var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, team.Guid);
                    if(legion != null)
                    {
                        legion.BalanceLegionWarBye(time);
                        // AddTeamScore does nothing unless this legion still has a team in Data.
                        self.AddTeamScore(legion, type, time);
                    }
                }
                for(int i = 0; i < max; i += 2)
                {
                    var team1 = teamList[i];
                    var team2 = teamList[i + 1];
                    var result1 = false;
                    var result2 = false;
                    // If both teams scored 0, both results stay false and both legions are settled
                    // as losers. Otherwise the higher score wins, and on a tie the earlier
                    // ScoreTime wins: 6 points at time 100 beats 6 points at time 120.
                    if(team1.Score != 0 || team2.Score != 0)
                    {
                        result1 = team1.Score == team2.Score ? team1.ScoreTime < team2.ScoreTime : team1.Score > team2.Score;
                        result2 = !result1;
                    }
                    // A pair whose legion has been removed is skipped on that side only; the other
                    // legion is still settled.
                    var legion1 = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, team1.Guid);
                    if(legion1 != null)
                    {
                        legion1.BalanceLegionWar(result1, time);
                    }
                    var legion2 = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, team2.Guid);
                    if(legion2 != null)
                    {
                        legion2.BalanceLegionWar(result2, time);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the weekly payout without awaiting it, using the current timer's StartTime as the
        /// ranking week. Unlike OnFinish, it does not check JoinZoneTime or whether Scores is
        /// empty.
        /// </summary>
        public static void TryWeeklyBalance(this LegionWarComponent self)
        {
            BalanceWeekly(self.Timer.StartTime, DateMgr.Game.Now).Coroutine();
        }

        /// <summary>
        /// Pays rewards from rank table 20 for the given week. A null query result pays nothing.
        /// </summary>
        internal static async ETTask BalanceWeekly(long rankDate, long time)
        {
            // 这两行不能调换
            var list = await Api.Rank.QueryRecordsAsync(20, 1, 16, rankDate);
            if (list != null)
            {
                DoBonusWeekly(list, time);
            }
        }

        /// <summary>
        /// 重置军团战（只在公共模块调用）
        /// </summary>
        public static void Reset(this LegionWarComponent self, bool cross = false)
        {
            // The reset goes to the zone with command 7326 when cross is requested or when this
            // server is already past JoinZoneTime; the red warning is logged only in the second
            // case. Otherwise the local war is reset.
            if(cross || self.IsCross())
            {
                if (!cross)
                {
                    Log.EventRed("当前区组已开启跨服军团战，即将重置跨服军团战！！");
                }
                Api.Legion.PostZone(7326, DData.Empty);
            }
            else
            {
                self.ResetLocal();
            }
        }

        /// <summary>
        /// Order matters: the rank table is dropped using the old timer's StartTime before
        /// CreateTimer replaces the timer. The final log reads the new timer's start.
        /// </summary>
        private static void ResetLocal(this LegionWarComponent self)
        {
            // 清空排行数据
            Api.Rank.Drop(20, self.Timer.StartTime);

            // 重置军团战
            self.Data.Profile.Clear();
            self.Data.Scores.Clear();
            self.Data.Teams.Clear();
            var legions = SingleComponent<LegionComponent>.Instance.Legions.Values;
            foreach (var legion in legions)
            {
                // Every legion's own war data is reset too, not just teams and scores.
                legion.TryResetLegionWar();
            }

            // 创建定时器
            self.CreateTimer();

            Log.EventRed("本服军团战已重置，起始时间为" + self.Timer.StartTimeDesc);
        }

        /// <summary>
        /// 检查是否有效
        /// </summary>
        public static bool IsValid(this LegionWarComponent self, long time = 0L)
        {
            // Battles may start or settle during the war-play phase. During the stop phase they
            // may only settle, and only when the given time is before the timer's current node
            // time. BalanceBattle passes a battle's BeginTime here, so battles begun before that
            // node can still settle; any other state rejects them.
            if(LegionWarState.IsWarPlay(self.Data.Profile.State))
            {
                return true;
            }
            if(time > 0L && LegionWarState.IsWarStop(self.Data.Profile.State) && time < self.Timer.GetNodeTime())
            {
                return true;
            }
            return false;
        }

        public static bool IsCross(this LegionWarComponent self, long time = 0L)
        {
            // A time of 0 means now. Cross mode applies from JoinZoneTime onward, inclusive.
            if(time == 0L)
            {
                time = DateMgr.Game.Now;
            }
            return time >= self.JoinZoneTime;
        }

        /// <summary>
        /// Ignored when the legion has no team in Data. Otherwise, after the team, the legion and
        /// the weekly Scores are updated, the legion's new weekly total is written to rank table 20
        /// under this week's StartTime.
        /// </summary>
        public static void AddTeamScore(this LegionWarComponent self, Legion legion, int score, long time = 0L)
        {
            var team = self.Data.GetTeam(legion.Guid);
            if (team != null)
            {
                if (time <= 0L)
                {
                    time = DateMgr.Game.Now;
                }
                int scoreTotal = self.AddTeamScore(legion, team, score, time);
                Api.Rank.TryInsert(20, team.Guid, scoreTotal, self.Timer.StartTime, time);
            }
        }

        /// <summary>
        /// The time given to team.AddScore becomes the tie-breaker ScoreTime that TryBalance
        /// compares. The return value is the weekly running total, not the daily score.
        /// </summary>
        private static int AddTeamScore(this LegionWarComponent self, Legion legion, LegionWarTeam team, int score, long time)
        {
            team.AddScore(score, time);
            legion.LegionWar.AddScore(score);
            return self.Data.Scores.AddScore(team.Guid, score);
        }

        /// <summary>
        /// Pays each ranked legion by its rank; records whose legion no longer exists are skipped.
        /// </summary>
        private static void DoBonusWeekly(RankRecord[] list, long bonusTime)
        {
            foreach(var record in list)
            {
                var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, record.Guid);
                if(legion != null)
                {
                    legion.BalanceLegionWarWeekly(record.Rank, bonusTime);
                }
            }
        }

        /// <summary>
        /// 战绩分、三日活跃值、战力、总活跃度、军团等级、军团成员数
        /// 匹配积分 = normalize(战绩分)* 0.75 + normalize(三日活跃值)* 0.08 + normalize(战力)* 0.06 + normalize(总活跃度)* 0.05 + normalize(军团等级)* 0.04 + normalize(军团成员数)* 0.02
        /// </summary>
        public static void CalcTeamMatchScore(this LegionWarComponent self)
        {
            // Normalize maps a value onto 0..1 within the range seen across all teams, and returns
            // 1 when every team has the same value. For example, powers 100, 300 and 500 map to 0,
            // 0.5 and 1.
            float Normalize(float value, float min, float max)
            {
                if (max == min) return 1.0f; // 当最大值和最小值相等时，归一化结果为1
                return (value - min) / (max - min);
            }

            // 查找所有参赛军团的最大和最小战绩分
            var (maxScore, minScore) = self.Data.Scores.GetMaxMinScore(self.Data.Teams.Keys);

            // 计算所有队伍的最大和最小属性值
            float max3DayActive = -1, min3DayActive = -1;
            // -1 marks unset. Any value of 0 or more replaces the max, and the check against -1
            // lets the first team set the min.
            float maxPower = -1, minPower = -1;
            float maxActive = -1, minActive = -1;
            float maxLevel = -1, minLevel = -1;
            float maxMemberCount = -1, minMemberCount = -1;

            // The ranges are taken over all joined teams; the weekly score range comes from
            // Scores.GetMaxMinScore over the same team keys.
            foreach (LegionWarTeam team in self.Data.Teams.Values)
            {
                // 三日活跃值
                if (team.ThreeDayActive > max3DayActive) max3DayActive = team.ThreeDayActive;
                if (team.ThreeDayActive < min3DayActive || min3DayActive == -1) min3DayActive = team.ThreeDayActive;

                // 战力
                if (team.Power > maxPower) maxPower = team.Power;
                if (team.Power < minPower || minPower == -1) minPower = team.Power;

                // 总活跃值
                if (team.Active > maxActive) maxActive = team.Active;
                if (team.Active < minActive || minActive == -1) minActive = team.Active;

                // 军团等级
                if (team.Level > maxLevel) maxLevel = team.Level;
                if (team.Level < minLevel || minLevel == -1) minLevel = team.Level;

                // 成员数
                if (team.MemberCount > maxMemberCount) maxMemberCount = team.MemberCount;
                if (team.MemberCount < minMemberCount || minMemberCount == -1) minMemberCount = team.MemberCount;
            }

            // 计算每支队伍的匹配分
            if (self.Data.Teams.Values.Count > 0)
            {
                foreach (LegionWarTeam team in self.Data.Teams.Values)
                {
                    // 战绩分
                    var score = self.Data.Scores.GetScore(team.Guid);
                    float normalizedScore = Normalize(score, minScore, maxScore);

                    // 三日活跃值
                    float normalize3DayActive = Normalize(team.ThreeDayActive, min3DayActive, max3DayActive);

                    // 战力
                    float normalizedPower = Normalize(team.Power, minPower, maxPower);

                    // 总活跃度
                    float normalizedActive = Normalize(team.Active, minActive, maxActive);

                    // 军团等级
                    float normalizedLevel = Normalize(team.Level, minLevel, maxLevel);

                    // 军团成员数
                    float normalizedMemberCount = Normalize(team.MemberCount, minMemberCount, maxMemberCount);

                    // 计算匹配分
                    float matchScore = (normalizedScore * 0.75f) +      // 战绩分
                                    (normalize3DayActive * 0.08f) +     // 三日活跃值
                                    (normalizedPower * 0.06f) +         // 战力
                                    (normalizedActive * 0.05f) +        // 总活跃度
                                    (normalizedLevel * 0.04f) +          // 军团等级
                                    (normalizedMemberCount * 0.02f);    // 军团成员数

                    // The weights add up to 1, so matchScore lies in 0..1 and is stored scaled by
                    // 10000 and truncated: 0.87349 becomes 8734.
                    team.MatchScore = (int)(matchScore * 10000);
                }
            }
        }

        /// <summary>
        /// 输出匹配分的详细分析日志
        /// </summary>
        public static void LogMatchScore(this LegionWarComponent self)
        {
            // 查找所有参赛军团的最大和最小战绩分
            var (maxScore, minScore) = self.Data.Scores.GetMaxMinScore(self.Data.Teams.Keys);

            // 计算所有队伍的最大和最小属性值
            float max3DayActive = -1, min3DayActive = -1;
            // Repeats the range scan from CalcTeamMatchScore but over MatchList, and only logs.
            // MatchScore is left unchanged, so run CalcTeamMatchScore and RefreshMatch first for
            // the logged scores to be current.
            float maxPower = -1, minPower = -1;
            float maxActive = -1, minActive = -1;
            float maxLevel = -1, minLevel = -1;
            float maxMemberCount = -1, minMemberCount = -1;

            foreach (var team in self.Data.Teams.MatchList)
            {
                // 三日活跃值
                if (team.ThreeDayActive > max3DayActive) max3DayActive = team.ThreeDayActive;
                if (team.ThreeDayActive < min3DayActive || min3DayActive == -1) min3DayActive = team.ThreeDayActive;

                // 战力
                if (team.Power > maxPower) maxPower = team.Power;
                if (team.Power < minPower || minPower == -1) minPower = team.Power;

                // 总活跃值
                if (team.Active > maxActive) maxActive = team.Active;
                if (team.Active < minActive || minActive == -1) minActive = team.Active;

                // 军团等级
                if (team.Level > maxLevel) maxLevel = team.Level;
                if (team.Level < minLevel || minLevel == -1) minLevel = team.Level;

                // 成员数
                if (team.MemberCount > maxMemberCount) maxMemberCount = team.MemberCount;
                if (team.MemberCount < minMemberCount || minMemberCount == -1) minMemberCount = team.MemberCount;
            }
            Log.EventRed("军团匹配积分分析日志");
            Log.EventRed($"周积分{maxScore}/{minScore}   三日活跃{max3DayActive}/{min3DayActive}   战力{maxPower}/{minPower}   总活跃{maxActive}/{minActive}   等级{maxLevel}/{minLevel}   成员数{maxMemberCount}/{minMemberCount}");

            foreach (var team in self.Data.Teams.MatchList)
            {
                Log.EventRed($"队伍ID: {team.Name}, 匹配积分: {team.MatchScore}, 周积分: {self.Data.Scores.GetScore(team.Guid)}, 三日活跃: {team.ThreeDayActive}, 战力: {team.Power}, 总活跃: {team.Active}, 等级: {team.Level}, 成员数: {team.MemberCount}");
            }
        }

        /// <summary>
        /// Takes pointId, defender guid, defending legion and the robot flag from the target point,
        /// and always opens a local (non-cross) battle.
        /// </summary>
        private static ETTask<LegionWarData> BeginBattle(this LegionWarComponent self, Role role, string atkLegion, LegionPoint point, int targetStar, long seed, BattleType type, bool isMopUp)
        {
            return self.BeginBattle(role, atkLegion, point.PointId, point.Guid, point.Legion, targetStar, seed, point.IsRobot, type, isMopUp, false);
        }

        /// <summary>
        /// A player has at most one live battle. Their earlier battle, if any, is finished first
        /// with skip set, so it pays no rewards and, having no record, is removed without scoring.
        /// The new battle is then stored by its seed and by the player's actor id.
        /// </summary>
        private static async ETTask<LegionWarData> BeginBattle(this LegionWarComponent self, Role role, string atkLegion, int pointId, string defGuid, string defLegion, int targetStar, long seed, bool isRobot, BattleType type, bool isMopUp, bool isCross)
        {
            await self.FinishBattle(role, false, skip: true);
            var data = new LegionWarData
            {
                ID = seed,
                TargetStar = targetStar,
                PointId = pointId,
                Attacker = role.Guid,
                AttackLegion = atkLegion,
                Defender = defGuid,
                DefendLegion = defLegion,
                BeginTime = DateMgr.Game.Now,
                IsRobot = isRobot,
                BattleType = (int)type,
                IsMopUp = isMopUp,
                IsCross = isCross,
            };
            self.Battles[data.ID] = data;
            self.Player2Battles[role.ActorId] = data;
            return data;
        }

        /// <summary>
        /// Finishes the player's current battle and settles it through BalanceBattle. It returns at
        /// once when there is none or it is already finished, so calling it twice pays rewards only
        /// once. Rewards are paid only when skip is false and the battle is a legion war.
        /// </summary>
        private static async ETTask FinishBattle(this LegionWarComponent self, Role role, bool isWin, DData battleRecord = null, bool skip = false)
        {
            var data = self.GetBattleByPlayer(role.ActorId);
            if (data == null || data.IsFinish)
            {
                return;
            }
            data.FinishTime = DateMgr.Game.Now;
            data.Winner = isWin ? data.Attacker : data.Defender;
            await self.BalanceBattle(data, battleRecord);
            if (!skip && data.BattleType == (int)BattleType.LegionWar)
            {
                if (isWin)
                {
                    // A won sweep is rewarded at the 3-star tier; a normal win uses the star count
                    // that was attempted.
                    int star = data.IsMopUp ? 3 : data.TargetStar;
                    var config = LegionWarStarConfigCategory.Instance.GetConfig(data.PointId, star);
                    if (config != null)
                    {
                        role.GiveBonus(config.GetBonusInfos(), "军团战", 0);
                    }
                    if (!data.IsMopUp)
                    {
                        // Only normal wins count toward LegionWarWinTimes.
                        role.Legion.LegionWarWinTimes++;
                    }
                }
                else
                {
                    if (!data.IsMopUp) // 扫荡失败不触发胜利奖励也不计入胜利次数
                    {
                        var config = LegionWarStarConfigCategory.Instance.GetConfig(data.PointId, 0);
                        if (config != null)
                        {
                            role.GiveBonus(config.GetBonusInfos(), "军团战", 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the player's legion through the zone-aware lookup, so it serves both modes. If
        /// loading fails, the battle is removed without settlement. Otherwise one attack is counted
        /// on the player's own point before the battle is finished and its rewards are exported.
        /// </summary>
        private static async ETTask<DData> AfterBattle(this LegionWarComponent self, Role role, DData args, LegionWarData battle)
        {
            bool isWin = args.QueryBoolean("isWin");
            var logDb = args.QueryData("logDb");
            var myLegion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (myLegion == null)
            {
                self.RemoveBattle(battle.ID);
                return ResponseUtil.CommonError("Legion_LoadFailed");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            // AtkPointTimes is the counter that the command handlers cap at 2, so each member gets
            // two attacks per day.
            myPoint.AtkPointTimes++;
            await self.FinishBattle(role, isWin, logDb);
            return new DData("bonus", role.ExportBonus());
        }

        /// <summary>
        /// Stores the battle log once, then links the returned record guid into the given legion's
        /// war log; a null log or legion stores nothing.
        /// </summary>
        private static void SendBattleLog(this LegionWarComponent self, Legion legion, LegionWarData battle, DData log)
        {
            if (log == null || legion == null)
            {
                return;
            }
            var guid = BattleRecordSystem.RecordLegionWar(SingleComponent<BattleRecordComponent>.Instance, legion.Guid, log);
            legion.RecordWarLog(battle, guid);
        }

        /// <summary>
        /// The battle is removed first, so it is settled at most once. Without a record, or when
        /// IsValid rejects its BeginTime, nothing is scored.
        /// </summary>
        private static async ETTask BalanceBattle(this LegionWarComponent self, LegionWarData battle, DData battleRecord = null)
        {
            self.RemoveBattle(battle.ID);
            if (battleRecord == null || battleRecord.Count <= 0)
            {
                return;
            }
            if (!self.IsValid(battle.BeginTime))
            {
                return; // 赛季已变化
            }
            // A battle settled before it finished counts as a defender win at its own begin time.
            if (!battle.IsFinish)
            {
                battle.Winner = battle.Defender;
                battle.FinishTime = battle.BeginTime;
            }
            if (!battle.IsCross)
            {
                await self.BalanceNormal(battle, battleRecord);
            }
            else
            {
                await self.BalanceZone(battle, battleRecord);
            }
        }

        /// <summary>
        /// Scores a local battle. Both legions must exist. A won sweep gives the attacker 5 and
        /// adds one sweep to the point and one MopUpLevel to the attacking legion. A normal win
        /// adds TargetStar stars to the point, gives the configured score and adds the stars to the
        /// team score. A loss gives 1, or the star-0 configured score for a normal attack.
        /// </summary>
        private static async ETTask BalanceNormal(this LegionWarComponent self, LegionWarData battle, DData battleRecord = null)
        {
            var atkLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, battle.AttackLegion);
            var defLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, battle.DefendLegion);
            if (atkLegion == null || defLegion == null)
            {
                self.Trace($"本服战斗结算失败，军团{battle.AttackLegion}-{battle.DefendLegion}不存在。");
                return;
            }
            var atkPoint = atkLegion.GetPoint(battle.Attacker);
            var defPoint = defLegion.GetPoint(battle.Defender);
            int score = 0;
            if (battle.Winner == battle.Attacker)
            {
                if (battle.IsMopUp)
                {
                    defPoint.MopUpTimes++;
                    atkLegion.LegionWar.MopUpLevel++;
                    score = 5;
                }
                else
                {
                    // For example, a 2-star win on a point that already has 1 star leaves it at 3
                    // stars and adds 2 to the attacking team's score.
                    defPoint.Star += battle.TargetStar;
                    var starConfig = LegionWarStarConfigCategory.Instance.GetConfig(defPoint.PointId, battle.TargetStar);
                    if (starConfig != null)
                    {
                        score = starConfig.Score;
                    }
                    // Only stars from normal wins feed the team and weekly ranking score; sweep
                    // wins do not.
                    self.AddTeamScore(atkLegion, battle.TargetStar, battle.FinishTime);
                }
            }
            else
            {
                defPoint.DefSuccessTimes++;
                score = 1;
                if (!battle.IsMopUp)
                {
                    var starConfig = LegionWarStarConfigCategory.Instance.GetConfig(defPoint.PointId, 0);
                    if (starConfig != null)
                    {
                        score = starConfig.Score;
                    }
                }
            }
            atkPoint.Score += score;
            atkPoint.UpdateTime = DateMgr.Game.Now;
            if (battleRecord != null)
            {
                self.SendBattleLog(atkLegion, battle, battleRecord);
                // Robot points have no owner to notify, so the defending legion gets the log only
                // when a real player defended.
                if (!battle.IsRobot)
                {
                    self.SendBattleLog(defLegion, battle, battleRecord);
                }
            }
        }
        /// <summary>
        /// 取敌方军团可攻打据点
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_GET_ENEMY_POINTS(this LegionWarComponent self, Role role, DData args)
        {
            // Cross mode forwards the request to the zone with command 7323. In local mode a
            // legion with no team, or with a bye, gets a plain success with no point data; dist is
            // this server's id because the enemy is local.
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            if (self.IsCross())
            {
                return await Api.Legion.SendZone(7323, new DData("guid", role.Legion.Guid));
            }
            else
            {
                var myTeam = self.Data.GetTeam(role.Legion.Guid);
                if (myTeam == null || string.IsNullOrEmpty(myTeam.Enemy))
                {
                    return ResponseUtil.Success;
                }
                var enemyLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, myTeam.Enemy);
                if (enemyLegion == null)
                {
                    return ResponseUtil.CommonError("Legion_NoExist");
                }
                var enemyTeam = self.Data.GetTeam(myTeam.Enemy);
                if (enemyTeam == null)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
                var result = new DData(6);
                var points = await enemyLegion.GetPointsData();
                result.Set("points", points);
                result.Set("score", enemyTeam.Score);
                result.Set("name", enemyLegion.Name);
                result.Set("icon", enemyLegion.Icon);
                result.Set("level", enemyLegion.Level);
                result.Set("dist", App.DistId);
                return result;
            }
        }

        /// <summary>
        /// 加载敌方据点对手
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_LOAD_OPPONENT(this LegionWarComponent self, Role role, DData args)
        {
            // The checks run in order: war phase, legion membership, then routing to the zone in
            // cross mode. Locally the attacker needs a team, a point and fewer than two attacks.
            // The target must be one of the first 20 points, the requested stars must be positive,
            // and added to the point's stars must not exceed 3 (a 2-star point allows only 1
            // more). The point must not have been locked within the last 300. Only an opponent
            // team is prepared; the point is not locked here.
            if (!self.IsValid())
            {
                return ResponseUtil.CommonError();
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            if (self.IsCross())
            {
                return await self.CMD_LEGIONWAR_LOAD_OPPONENT_ZONE(role, args);
            }
            var myTeam = self.Data.GetTeam(role.Legion.Guid);
            if (myTeam == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            var myLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (myLegion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            if (myPoint == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (myPoint.AtkPointTimes >= 2)
            {
                return ResponseUtil.CommonError("Legion_War_Atk_No_Times");
            }
            var enemyLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, myTeam.Enemy);
            if (enemyLegion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            var point = enemyLegion.GetPoint(args.QueryString("pointGuid"));
            if (point == null || point.PointId > 20)
            {
                return ResponseUtil.CommonError();
            }
            var targetStar = args.QueryInt("star");
            if (targetStar <= 0)
            {
                return ResponseUtil.CommonError();
            }
            if (point.Star + targetStar > 3)
            {
                return ResponseUtil.CommonError("Legion_War_No_Star");
            }
            if (point.InBattle + 300L > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("Legion_War_In_Battle");
            }
            // A fresh id is stored with the opponent on the player through AddBattle.
            long seed = IdGenerater.GenerateId();
            var type = TeamType.LegionWar;
            DData oppoenent;
            if (point.IsRobot)
            {
                oppoenent = point.GetRandomRobot(type);
            }
            else
            {
                oppoenent = await Api.Player.GetTeamAsync(point.Guid, type);
            }
            role.Player.AddBattle(BattleType.LegionWar, seed, oppoenent);
            return new DData("seed", seed, "opponent", oppoenent);
        }

        /// <summary>
        /// 设置战斗开始参数
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_STARTBATTLE(this LegionWarComponent self, Role role, DData args)
        {
            // Runs the same checks as CMD_LEGIONWAR_LOAD_OPPONENT, except that a spent attack
            // count returns a generic error, then locks the point by setting InBattle to now. If
            // the battle query fails, the lock is released and the battle is removed without
            // settlement. Otherwise the result goes through AfterBattle, which counts the attack,
            // settles the battle and builds the bonus reply.
            if (!self.IsValid())
            {
                return ResponseUtil.CommonError();
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            if (self.IsCross())
            {
                return await self.CMD_LEGIONWAR_STARTBATTLE_ZONE(role, args);
            }
            var myTeam = self.Data.GetTeam(role.Legion.Guid);
            if (myTeam == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            var myLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, myTeam.Guid);
            if (myLegion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            if (myPoint == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (myPoint.AtkPointTimes >= 2)
            {
                return ResponseUtil.CommonError();
            }
            var enemyLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, myTeam.Enemy);
            if (enemyLegion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            var pointGuid = args.QueryString("pointGuid");
            var point = enemyLegion.GetPoint(pointGuid);
            if (point == null || point.PointId > 20)
            {
                return ResponseUtil.CommonError();
            }
            var targetStar = args.QueryInt("star");
            if (targetStar <= 0)
            {
                return ResponseUtil.CommonError();
            }
            if (point.Star + targetStar > 3)
            {
                return ResponseUtil.CommonError("Legion_War_No_Star");
            }
            if (point.InBattle + 300L > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("Legion_War_In_Battle");
            }
            point.InBattle = DateMgr.Game.Now;
            var type = BattleType.LegionWar;
            var player = role.Player;
            // The battle id is the seed the player already holds for this battle type; BeginBattle
            // stores the battle under it.
            long seed = player.GetBattleSeed(type);
            var battle = await self.BeginBattle(role, myLegion.Guid, point, targetStar, seed, type, false);
            var team = player.GetTeamDb(TeamType.LegionWar);
            args.Set("team", team);
            args.Set("pointId", point.PointId);
            var res = await BattleHelper.QueryBattle(type, player, args, BattleCheckKind.Battle);
            if (!res.IsSuccess())
            {
                point.InBattle = 0L;
                self.RemoveBattle(battle.ID);
                return res;
            }
            var resultDb = res.QueryData("resultDb");
            var logDb = res.QueryData("logDb");
            player.RemoveBattle(type);
            // The battle log reports the outcome under "iswin"; it is copied into args as "isWin",
            // the key AfterBattle reads.
            bool isWin = logDb.QueryBoolean("iswin");
            args.SetBoolean("isWin", isWin);
            args.SetData("logDb", logDb);
            args.SetString("eGuid", myTeam.Enemy);
            var data = await self.AfterBattle(role, args, battle);
            data.Set("resultDb", resultDb);
            // The lock is cleared only on the success path and the query-failure path.
            point.InBattle = 0L;
            role.AddTaskRecord(1101, 1);
            return data;
        }

        /// <summary>
        /// 扫荡据点
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_MOP_UP(this LegionWarComponent self, Role role, DData args)
        {
            // A sweep is allowed only on a point already at 3 stars and swept fewer than 5 times;
            // unlike a normal attack, there is no 20-point limit on which points qualify. It locks
            // the point, prepares the opponent itself with a fresh id, and runs a battle fixed at
            // 2 target stars with isMopUp set. The reply carries isWin instead of resultDb.
            if (!self.IsValid())
            {
                return ResponseUtil.CommonError();
            }
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            if (self.IsCross())
            {
                return await self.CMD_LEGIONWAR_MOP_UP_ZONE(role, args);
            }
            var myLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (myLegion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            var myTeam = self.Data.GetTeam(role.Legion.Guid);
            if (myTeam == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            if (myPoint == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (myPoint.AtkPointTimes >= 2)
            {
                return ResponseUtil.CommonError();
            }
            var enemyLegion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, myTeam.Enemy);
            if (enemyLegion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            var pointGuid = args.QueryString("pointGuid");
            var point = enemyLegion.GetPoint(pointGuid);
            if (point == null)
            {
                return ResponseUtil.CommonError();
            }
            if (point.Star < 3 || point.MopUpTimes >= 5)
            {
                return ResponseUtil.CommonError();
            }
            if (point.InBattle + 300L > DateMgr.Game.Now)
            {
                return ResponseUtil.CommonError("Legion_War_In_Battle");
            }
            point.InBattle = DateMgr.Game.Now;
            long seed = IdGenerater.GenerateId();
            var type = TeamType.LegionWar;
            DData oppoenent;
            if (point.IsRobot)
            {
                oppoenent = point.GetRandomRobot(type);
            }
            else
            {
                oppoenent = await Api.Player.GetTeamAsync(point.Guid, type);
            }
            role.Player.AddBattle(BattleType.LegionWar, seed, oppoenent);
            var battleType = BattleType.LegionWar;
            var player = role.Player;
            // The sweep battle is registered under the same fresh id given to AddBattle.
            var battle = await self.BeginBattle(role, myLegion.Guid, point, 2, seed, battleType, true);
            var team = player.GetTeamDb(TeamType.LegionWar);
            args.Set("team", team);
            args.Set("pointId", point.PointId);
            args.Set("star", 2);
            var res = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            if (!res.IsSuccess())
            {
                point.InBattle = 0L;
                self.RemoveBattle(battle.ID);
                return res;
            }
            var logDb = res.QueryData("logDb");
            player.RemoveBattle(battleType);
            bool isWin = logDb.QueryBoolean("iswin");
            args.SetBoolean("isWin", isWin);
            args.SetData("logDb", logDb);
            args.SetString("eGuid", myTeam.Enemy);
            var data = await self.AfterBattle(role, args, battle);
            data.Set("isWin", isWin);
            point.InBattle = 0L;
            role.AddTaskRecord(1101, 1);
            return data;
        }

        /// <summary>
        /// 取对战列表
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_GET_BATTLE_LIST(this LegionWarComponent self, Role role, DData args)
        {
            // Cross mode asks the zone with command 7321; locally only a legion with a team today
            // gets its pairing list.
            if (!role.Legion.IsJoin)
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }
            if (self.IsCross())
            {
                return await Api.Legion.SendZone(7321, new DData("guid", role.Legion.Guid));
            }
            if (!self.Data.IsJoin(role.Legion.Guid))
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            return self.Data.Teams.GetMatchList(role.Legion.Guid);
        }

        /// <summary>
        /// Same as BeginBattle but marks the battle as cross, so BalanceBattle sends its result to
        /// the zone through BalanceZone.
        /// </summary>
        private static async ETTask<LegionWarData> BeginBattleZone(this LegionWarComponent self, Role role, string myLegion, int pointId, string defGuid, string defLegion, int targetStar, long seed, bool isRobot, BattleType type, bool isMopUp)
        {
            return await self.BeginBattle(role, myLegion, pointId, defGuid, defLegion, targetStar, seed, isRobot, type, isMopUp, true);
        }

        /// <summary>
        /// Sends the finished battle and its log to the zone with command 7322. A failure is only
        /// traced; nothing is retried or restored.
        /// </summary>
        private static async ETTask BalanceZone(this LegionWarComponent self, LegionWarData battle, DData battleRecord = null)
        {
            var res = await Api.Legion.SendZone(7322, new DData("data", battle, "log", battleRecord));
            if (!res.IsSuccess())
            {
                self.Trace($"{battle.Attacker}({battle.AttackLegion})->{battle.Defender}({battle.DefendLegion}-{battle.IsRobot})" +
                    $"结算失败：{res}");
            }
        }

        /// <summary>
        /// Reached from CMD_LEGIONWAR_LOAD_OPPONENT after its phase and membership checks. Only the
        /// attack count and the star value are checked here; the point and its stars are checked by
        /// the zone through command 7324. The reply's p4 flags a robot point, and p2 is passed to
        /// GetRandomRobot.
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_LOAD_OPPONENT_ZONE(this LegionWarComponent self, Role role, DData args)
        {
            var myLegion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (myLegion == null)
            {
                return ResponseUtil.CommonError("Legion_LoadFailed");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            if (myPoint == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (myPoint.AtkPointTimes >= 2)
            {
                return ResponseUtil.CommonError("Legion_War_Atk_No_Times");
            }
            var pointGuid = args.QueryString("pointGuid");
            var targetStar = args.QueryInt("star");
            if (targetStar <= 0)
            {
                return ResponseUtil.CommonError();
            }
            var check = await Api.Legion.SendZone(7324, new DData("guid", role.Legion.Guid, "pointGuid", pointGuid, "star", targetStar));
            if (!check.IsSuccess())
            {
                return check;
            }
            long seed = IdGenerater.GenerateId();
            var type = TeamType.LegionWar;
            bool isRobot = check.QueryBoolean("p4");
            DData oppoenent;
            if (isRobot)
            {
                oppoenent = pointGuid.GetRandomRobot(check.QueryLong("p2"), type);
            }
            else
            {
                oppoenent = await Api.Player.GetTeamAsync(pointGuid, type);
            }
            role.Player.AddBattle(BattleType.LegionWar, seed, oppoenent);
            return new DData("seed", seed, "opponent", oppoenent);
        }
        /// <summary>
        /// 设置战斗开始参数
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_STARTBATTLE_ZONE(this LegionWarComponent self, Role role, DData args)
        {
            // Like the local start, but the zone checks the point and, with "lock" set, holds it.
            // A failed battle query sends command 7325 with the same legion and point guids to
            // release it. The zone reply supplies pointId (p1) and the defending legion (p10).
            var myLegion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (myLegion == null)
            {
                return ResponseUtil.CommonError("Legion_LoadFailed");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            if (myPoint == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (myPoint.AtkPointTimes >= 2)
            {
                return ResponseUtil.CommonError();
            }
            var pointGuid = args.QueryString("pointGuid");
            var targetStar = args.QueryInt("star");
            if (targetStar <= 0)
            {
                return ResponseUtil.CommonError();
            }
            var check = await Api.Legion.SendZone(7324, new DData("guid", role.Legion.Guid, "pointGuid", pointGuid, "star", targetStar, "lock", true));
            if (!check.IsSuccess())
            {
                return check;
            }
            bool isRobot = check.QueryBoolean("p4");
            int pointId = check.QueryInt("p1");
            string defLegion = check.QueryString("p10");
            var type = BattleType.LegionWar;
            var player = role.Player;
            long seed = player.GetBattleSeed(type);
            var battle = await self.BeginBattleZone(role, myLegion.Guid, pointId, pointGuid, defLegion, targetStar, seed, isRobot, type, false);
            var team = player.GetTeamDb(TeamType.LegionWar);
            var enemy = player.GetBattleEnemy(type);
            args.Set("team", team);
            args.Set("pointId", pointId);
            var res = await BattleHelper.QueryBattle(type, player, args, BattleCheckKind.Battle);
            if (!res.IsSuccess())
            {
                Api.Legion.PostZone(7325, new DData("guid", myLegion.Guid, "pointGuid", pointGuid));
                self.RemoveBattle(battle.ID);
                return res;
            }
            var resultDb = res.QueryData("resultDb");
            var logDb = res.QueryData("logDb");
            player.RemoveBattle(type);
            bool isWin = logDb.QueryBoolean("iswin");
            args.SetBoolean("isWin", isWin);
            args.SetData("logDb", logDb);
            args.SetString("eGuid", defLegion);
            var data = await self.AfterBattle(role, args, battle);
            data.Set("resultDb", resultDb);
            role.AddTaskRecord(1101, 1);
            return data;
        }
        /// <summary>
        /// 扫荡据点
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONWAR_MOP_UP_ZONE(this LegionWarComponent self, Role role, DData args)
        {
            // The zone check is sent with "m" and no star value; the battle is then fixed at 2
            // target stars with isMopUp set. A failed query releases the point with command 7325,
            // and the reply carries isWin like the local sweep.
            var myLegion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
            if (myLegion == null)
            {
                return ResponseUtil.CommonError("Legion_LoadFailed");
            }
            var myPoint = myLegion.GetPoint(role.Guid);
            if (myPoint == null)
            {
                return ResponseUtil.CommonError("Legion_War_No_Join");
            }
            if (myPoint.AtkPointTimes >= 2)
            {
                return ResponseUtil.CommonError();
            }
            var pointGuid = args.QueryString("pointGuid");
            var check = await Api.Legion.SendZone(7324, new DData("guid", myLegion.Guid, "pointGuid", pointGuid, "m", true));
            if (!check.IsSuccess())
            {
                return check;
            }
            bool isRobot = check.QueryBoolean("p4");
            int pointId = check.QueryInt("p1");
            string defLegion = check.QueryString("p10");
            long seed = IdGenerater.GenerateId();
            var type = TeamType.LegionWar;
            DData oppoenent;
            if (isRobot)
            {
                oppoenent = pointGuid.GetRandomRobot(check.QueryLong("p2"), type);
            }
            else
            {
                oppoenent = await Api.Player.GetTeamAsync(pointGuid, type);
            }
            role.Player.AddBattle(BattleType.LegionWar, seed, oppoenent);
            var battleType = BattleType.LegionWar;
            var player = role.Player;
            var battle = await self.BeginBattleZone(role, myLegion.Guid, pointId, pointGuid, defLegion, 2, seed, isRobot, battleType, true);
            var team = player.GetTeamDb(TeamType.LegionWar);
            var enemy = player.GetBattleEnemy(battleType);
            args.Set("team", team);
            args.Set("pointId", pointId);
            args.Set("star", 2);
            var res = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            if (!res.IsSuccess())
            {
                Api.Legion.PostZone(7325, new DData("guid", role.Legion.Guid, "pointGuid", pointGuid));
                self.RemoveBattle(battle.ID);
                return res;
            }
            var logDb = res.QueryData("logDb");
            player.RemoveBattle(battleType);
            bool isWin = logDb.QueryBoolean("iswin");
            args.SetBoolean("isWin", isWin);
            args.SetData("logDb", logDb);
            args.SetString("eGuid", defLegion);
            var data = await self.AfterBattle(role, args, battle);
            data.Set("isWin", isWin);
            return data;
        }

        /// <summary>
        /// Called by the zone to collect this server's entries for cross matching; outside cross
        /// mode, or with no legions, it returns a plain success. Every legion goes through
        /// TryJoinWar with the zone's time. Joined teams are returned under their legion guid, with
        /// all their points tagged with the owner in p10. Any leftover weekly Scores are sent along
        /// once and then cleared.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONE_LEGIONWAR_MATCH(this LegionWarComponent self, DData args)
        {
            if (!self.IsCross())
            {
                return ResponseUtil.Success;
            }
            long time = args.QueryLong("time");
            var legions = SingleComponent<LegionComponent>.Instance.Legions;
            if (legions.Count > 0)
            {
                var result = new DData();
                //报名军团队伍
                var points = new DData();
                foreach (var kv in legions)
                {
                    var legion = kv.Value;
                    var data = self.TryJoinWar(legion, time);
                    if (data != null)
                    {
                        result.Set(kv.Key, data);
                        foreach (LegionPoint pv in legion.Points.Values)
                        {
                            var pd = pv.Dump(1);
                            pd.Set("p10", kv.Key);
                            points.Set(pv.Guid, pd);
                        }
                    }
                }
                if (!self.Data.Scores.IsEmpty)//上一次匹配积分统计
                {
                    var scores = new DData("teams", result, "points", points);
                    scores.Set("scores", self.Data.Scores.Dump(0));
                    self.Data.Scores.Clear();
                    return scores;
                }
                else
                {
                    return new DData("teams", result, "points", points);
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Applies the zone's pairing: legion "s" gets a bye, and each entry of "data" maps a
        /// legion guid to a robot count. Robot points created for local legions are returned under
        /// "points" so the zone can add them; when none are created a plain success is returned.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONE_LEGIONWAR_MATCH_TEAM(this LegionWarComponent self, DData args)
        {
            if (!self.IsCross())
            {
                return ResponseUtil.Success;
            }
            var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, args.QueryString("s"));
            if (legion != null)
            {
                legion.LegionWar.Bye = true;
            }
            var dict = args.Query<Dictionary<string, int>>("data");
            if (dict != null)
            {
                DData request = null;
                foreach (var kv in dict)
                {
                    var legion2 = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, kv.Key);
                    if (legion2 != null)
                    {
                        request ??= new DData();
                        CreateRobotPoint(legion2, kv.Value, request);
                    }
                }
                if (request != null)
                {
                    return new DData("points", request);
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// guids and states are read as parallel lists of the same length. A state of 1 settles a
        /// win, 2 a loss and 3 a bye; any other state leaves the legion untouched. Missing legions
        /// are traced and skipped.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONE_LEGIONWAR_BALANCE(this LegionWarComponent self, DData args)
        {
            if (self.IsCross())
            {
                var time = args.QueryLong("time");
                var guids = args.QueryStringList("guids");
                var states = args.QueryIntList("states");
                int max = guids.Count;
                for(int i = 0; i < max; i++)
                {
                    var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, guids[i]);
                    if (legion == null)
                    {
                        self.Trace($"跨服通知每日结算，军团({guids[i]}/{states[i]})不存在");
                        continue;
                    }
                    switch(states[i])
                    {
                        case 1:
                            legion.BalanceLegionWar(true, time);
                            break;
                        case 2:
                            legion.BalanceLegionWar(false, time);
                            break;
                        case 3:
                            legion.BalanceLegionWarBye(time);
                            break;
                    }
                }
                self.Trace($"跨服通知每日结算，共{max}支军团队伍");
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Pays the zone's weekly ranking to the local legions it lists; only runs in cross mode.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONE_LEGIONWAR_WEEK_BALANCE(this LegionWarComponent self, DData args)
        {
            if (self.IsCross())
            {
                var time = args.QueryLong("time");
                var list = args.QueryList<RankRecord>("list");
                foreach (var record in list)
                {
                    var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, record.Guid);
                    if (legion == null)
                    {
                        self.Trace($"跨服通知每周结算，军团({record.Guid}/{record.Rank})不存在");
                        continue;
                    }
                    legion.BalanceLegionWarWeekly(record.Rank, time);
                }
                self.Trace($"跨服通知每周结算，共{list.Count}支军团队伍");
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Applies a zone-settled battle to the local attacking legion: MopUpLevel rises only by a
        /// positive level, and the star value is added to the legion's war score. The point's score
        /// and UpdateTime change only when score is positive, and the battle log is stored. This
        /// handler runs in either mode.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_ZONE_LEGIONWAR_BATTLE_BALANCE(this LegionWarComponent self, DData args)
        {
            var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, args.QueryString("legion"));
            if (legion == null)
            {
                return ResponseUtil.CommonError("Legion_NoExist");
            }
            int level = args.QueryInt("level");
            if(level > 0)
            {
                legion.LegionWar.MopUpLevel += level;
            }
            legion.LegionWar.AddScore(args.QueryInt("star"));
            var battle = args.Query<LegionWarData>("data");
            var point = legion.GetPoint(args.QueryString("role"));
            if(point != null)
            {
                int score = args.QueryInt("score");
                if (score > 0)
                {
                    point.Score += score;
                    point.UpdateTime = battle.FinishTime;
                }
            }
            self.SendBattleLog(legion, battle, args.QueryData("log"));
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Updates the local defender's point from the zone's copy and stores the battle log; an
        /// unknown legion is ignored.
        /// </summary>
        public static async ETTask MSG_CS2G_ZONE_LEGIONWAR_BATTLE_DEFEND(this LegionWarComponent self, DData args)
        {
            var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, args.QueryString("legion"));
            if (legion == null)
            {
                return;
            }
            var point = args.QueryData("point");
            if (point != null)
            {
                var lp = legion.GetPoint(args.QueryString("role"));
                if (lp != null)
                {
                    lp.Refresh(point, true);
                }
            }
            self.SendBattleLog(legion, args.Query<LegionWarData>("data"), args.QueryData("log"));
        }

        /// <summary>
        /// Adds the zone-reported star value to the local legion's war score.
        /// </summary>
        public static async ETTask MSG_CS2G_ZONE_LEGIONWAR_TEAM_SCORE(this LegionWarComponent self, DData args)
        {
            var legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, args.QueryString("legion"));
            if (legion != null)
            {
                legion.LegionWar.AddScore(args.QueryInt("star"));
            }
        }

        /// <summary>
        /// Acts only in cross mode. It resets the local war data, rank table and timer through
        /// ResetLocal, then resets each legion's war data again.
        /// </summary>
        public static async ETTask MSG_CS2G_ZONE_LEGIONWAR_RESET(this LegionWarComponent self, DData args)
        {
            bool isCross = self.IsCross();
            if(!isCross)
            {
                Log.EventRed("本服未开启跨服军团战，跳过跨服军团战已重置！！");
                return;
            }
            self.ResetLocal();
            var legions = SingleComponent<LegionComponent>.Instance.Legions.Values;
            foreach (var legion in legions)
            {
                legion.TryResetLegionWar();
            }
            Log.EventRed("跨服军团战已重置！！");
        }
    }
}
