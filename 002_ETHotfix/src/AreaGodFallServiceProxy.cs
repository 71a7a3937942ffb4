/*
 * Runs a seasonal ranked auto-battle event for one area service: a chained timer steps through
 * season states, and each tick is dispatched to season start, team loading, sub-round matching and
 * battling, or season-end rank settlement. Players join through a server command that supplies
 * five team snapshots. Before each sub-round, a matching pass gives every eligible member up to
 * three opponents, either score neighbours or a generated robot. A battle pass then fights those
 * matches in batches of thirty and updates score, streaks, rank tier and the ranking board. All
 * state lives on the shared service object, in its persisted Data (profile plus member container)
 * and its Timer, and timer setup reads the profile, so Data must be loaded before CreateTimer
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The same proxy class is registered under the AreaWeb app type for each play id from 51 to
    /// 60.
    /// </summary>
    [PlayServiceProxy(AppType.AreaWeb, 51)]
    [PlayServiceProxy(AppType.AreaWeb, 52)]
    [PlayServiceProxy(AppType.AreaWeb, 53)]
    [PlayServiceProxy(AppType.AreaWeb, 54)]
    [PlayServiceProxy(AppType.AreaWeb, 55)]
    [PlayServiceProxy(AppType.AreaWeb, 56)]
    [PlayServiceProxy(AppType.AreaWeb, 57)]
    [PlayServiceProxy(AppType.AreaWeb, 58)]
    [PlayServiceProxy(AppType.AreaWeb, 59)]
    [PlayServiceProxy(AppType.AreaWeb, 60)]
    public class AreaGodFallServiceProxy : AreaPlayServiceProxy, IAreaThemeController
    {
        /// <summary>
        /// Shared service object that holds the persisted Data, the Timer and a Scanner. Every
        /// method here reads or replaces its fields instead of keeping state on the proxy.
        /// </summary>
        protected AreaGodFallService self;

        public override IPlayService Provider => self;

        protected override void OnInitialized()
        {
            // Looks up the service for this proxy's Id in the singleton component, creating it if
            // it is absent.
            self = SingleComponent<AreaPlayServiceComponent>.Instance
                .GetOrNewService<AreaGodFallService>(Id);
        }

        /// <summary>
        /// Re-attaches the tick handler to any existing timer. It then rebuilds the timer only when
        /// the configured season start differs from the stored version and the stored season has
        /// either finished or never started (version 0). A config change in the middle of a season
        /// is refused with an error log, and the running timer is kept.
        /// </summary>
        public override void Reload()
        {
            self.Timer?.SetHandler(OnTimer);

            var seasonStart = AreaGodFallConfig.GetSeasonStartTime();
            if (self.Data.Profile.Version != seasonStart)
            {
                if (self.Data.Profile.State == AreaGodFallState.FinishSeason || self.Data.Profile.Version == 0)
                {
                    CreateTimer();
                }
                else
                {
                    Log.Error($"神陨配置表错误，当前版本{self.Data.Profile.Version}，配置版本{seasonStart}，请等待赛季结束后再重载");
                }
            }
        }

        /// <summary>
        /// Unconditionally builds a fresh timer from the configured season start.
        /// </summary>
        public override          void Start() { CreateTimer();}
        
        public override async ETTask LoadAsync()
        {
            // Replaces the service data with the domain object created for this Id. The timer
            // path, matching, battles and the join command all read this object.
            self.Data = await GameplayDomain.Create<AreaGodFall>(Id);
        }

        /// <summary>
        /// Disposes the timer and the scanner and nulls both fields, so the null-conditional calls
        /// in Reload and Trace skip them afterwards.
        /// </summary>
        public override async ETTask UnloadAsync()
        {
            // 取消计时器
            self.Timer?.Dispose();
            self.Timer = null;
            
            // 取消自动扫描
            self.Scanner?.Dispose();
            self.Scanner = null;
        }

        public override async ETTask ResetAsync()
        {
            // 清除全服Top榜排行
            Drop(2031, self.Timer.StartTime);

            // 清除服务器专属榜排行
            var service = AreaGodFallConfig.GetRankIdByService(Service);
            // Both boards are dropped using the current timer's StartTime, and that has to happen
            // first because CreateTimer disposes and replaces the timer. After the profile is
            // cleared, CreateTimer compares its version with the configured start and zeroes
            // version and state if they differ.
            Drop(service, self.Timer.StartTime);

            self.Data.Profile.Clear();
            self.Data.Members.Clear();
            CreateTimer();
        }
        
        /// <summary>
        /// The theme's start time wins over the local config. If the stored version differs, the
        /// timer is rebuilt from the theme's time. For example, a stored version of 0 against theme
        /// start T leads to CreateTimer(T), which zeroes the profile and starts a new timer.
        /// </summary>
        public void OnStart(IAreaThemeHandler handler)
        {
            // 和本地配置表时间不一致，可能有配置变动，从主题处重启一次
            var time = handler.StartTime;
            if (self.Data.Profile.Version != time)
            {
                Trace($"从主题重载神陨数据，配置版本{time}，当前版本{self.Data.Profile.Version}");
                self.Timer?.SetHandler(OnTimer);
                CreateTimer(time);
            }
        }

        /// <summary>
        /// Theme reload and stop notifications are deliberately ignored here.
        /// </summary>
        public void OnReload(IAreaThemeHandler handler) { }

        public void OnStop(IAreaThemeHandler handler) { }

        public void OnReset(IAreaThemeHandler handler)
        {
            // Fires ResetAsync without awaiting it, so this handler returns before the boards are
            // dropped and the timer is rebuilt.
            ResetAsync().Coroutine();
        }

        #region 重置与数据加载(OnInit and Reset and HotLoad)

        /// <summary>
        /// A startTime of 0 means "use the configured season start". When the stored version does
        /// not match, version and state are both zeroed. When it does match, the stored version and
        /// state are passed straight to Start. The old timer is disposed first so it stops ticking
        /// into this service.
        /// </summary>
        public void CreateTimer(long startTime = 0)
        {
            Trace($"创建神陨定时器，serviceId = {Service}，startTime={startTime}，当前Profile版本={self.Data.Profile.Version}，当前Profile状态={self.Data.Profile.State}");
            if (startTime == 0) startTime = AreaGodFallConfig.GetSeasonStartTime();
            if (self.Data.Profile.Version != startTime)
            {
                self.Data.Profile.Version = 0;
                self.Data.Profile.State = 0;
            }
            self.Timer?.Dispose();
            self.Timer = AreaGodFallConfig.CreateTimer();
            self.Timer.SetHandler(OnTimer)
               .Start(self.Data.Profile.Version, self.Data.Profile.State);
        }

        /// <summary>
        /// 定时器触发
        /// </summary>
        /// <param name="timer"></param>
        /// <returns></returns>
        private async ETTask OnTimer(ChainTimer timer)
        {
            // Reads the state from the service's timer rather than from the argument. The profile
            // records this state only after the chosen handler finishes, so a handler that throws
            // leaves the previous state stored.
            var state = self.Timer.State;

            switch (state)
            {
                // 开始新赛季
                case AreaGodFallState.BeginSeason:
                    await OnSeasonBegin(timer);
                    break;
                // 赛季结算
                case AreaGodFallState.BalanceSeason:
                    OnSeasonBalance(timer);
                    break;
                // 赛季结束
                case AreaGodFallState.FinishSeason:
                    await OnSeasonFinish(timer);
                    break;
                
                // These twelve states (days one to six, two rounds each) only load team snapshots.
                // No matching or fighting happens in them.
                case AreaGodFallState.DayOneBeginLoadRound1:
                case AreaGodFallState.DayOneBeginLoadRound2:
                case AreaGodFallState.DayTwoBeginLoadRound1:
                case AreaGodFallState.DayTwoBeginLoadRound2:
                case AreaGodFallState.DayThreeBeginLoadRound1:
                case AreaGodFallState.DayThreeBeginLoadRound2:
                case AreaGodFallState.DayFourBeginLoadRound1:
                case AreaGodFallState.DayFourBeginLoadRound2:
                case AreaGodFallState.DayFiveBeginLoadRound1:
                case AreaGodFallState.DayFiveBeginLoadRound2:
                case AreaGodFallState.DaySixBeginLoadRound1:
                case AreaGodFallState.DaySixBeginLoadRound2:
                    await RoundLoad(timer, state);
                    break;
                
                // Any state not listed above is treated as a battle sub-round. The
                // AreaGodFallState helpers decode its day, round and sub-round numbers.
                default:
                    await RoundBegin(timer, state);
                    break;
            }
            
            // For BeginSeason this writes the same value that OnSeasonBegin already stored.
            self.Data.Profile.State = state;
        }

        /// <summary>
        /// 开始赛季，清理上赛季数据
        /// </summary>
        /// <returns></returns>
        private async ETTask OnSeasonBegin(ChainTimer timer)
        {
            // Clears all members and stamps the profile with the timer's state and start time as
            // its version. Once the version equals the timer start, later comparisons in Reload,
            // OnStart and CreateTimer see a match and leave the season running.
            Trace("开始新赛季");
            var profile = self.Data;
            profile.Members.Clear();
            profile.Profile.State = timer.State;
            profile.Profile.Version = timer.StartTime;
            profile.Profile.MatchRound = 0;
        }

        /// <summary>
        /// 开始轮次准备
        /// </summary>
        /// <param name="timer"></param>
        /// <param name="state"></param>
        private async ETTask RoundLoad(ChainTimer timer, int state)
        {
            var day = AreaGodFallState.GetDay(state);
            var round = AreaGodFallState.GetRoundNum(state);
            Trace($"开始新轮次{state}");
            Trace($"轮次{day}天 {round}轮 开始匹配");
            // Setting MatchRound to 1 lets RoundBegin match on the first sub-round. With subRound
            // 1, the check 1 <= 1 runs a match and MatchRound becomes 2. With subRound 2, 2 <= 2
            // matches again and it becomes 3. If sub-round 1 fires again after a restart, 3 <= 1
            // is false, so no new match is made and only pending fights run.
            self.Data.Profile.MatchRound = 1;

            // Refreshes every member's five stored teams from the team service before this round's
            // sub-rounds use them.
            await LoadMembersTeam();
        }

        private async ETTask RoundBegin(ChainTimer timer, int state)
        {
            var day      = AreaGodFallState.GetDay(state);
            var round    = AreaGodFallState.GetRoundNum(state);
            var subRound = AreaGodFallState.GetSubRoundNum(state);
            Trace($"轮次{day}天 {round}轮 {subRound}子轮次 开始");

            // MatchRound counts sub-rounds that have already been matched. This check keeps a
            // repeated tick for the same sub-round from overwriting opponents that were already
            // assigned.
            if (self.Data.Profile.MatchRound <= subRound)
            {
                await TryMatch();
                self.Data.Profile.MatchRound += 1;
            }

            // Battles run on every sub-round tick, even when matching was skipped. Fights already
            // flagged done are skipped inside TryBattle.
            await TryBattle(subRound, state);
            Trace($"轮次{day}天 {round}轮 {subRound}子轮次 结束");
        }

        private void OnSeasonBalance(ChainTimer timer)
        {
            // Only traces the step. The state itself is recorded by OnTimer after this returns.
            Trace("开始结算");
        }

        /// <summary>
        /// 赛季结束，需进行排行结算
        /// </summary>
        /// <param name="timer"></param>
        /// <returns></returns>
        private async ETTask OnSeasonFinish(ChainTimer timer)
        {
            Trace("开始排行结算");
            var profile = self.Data;
            profile.Members.Clear();

            // Settlement covers the service board, from the timer's start time up to the moment of
            // the BalanceSeason state. Members are cleared before it runs.
            var finish = timer.GetStateTime(AreaGodFallState.BalanceSeason);

            var service = AreaGodFallConfig.GetRankIdByService(Service);
            await BalanceRankAsync(service, self.Timer.StartTime, finish, 0);
        }

        #endregion

        #region 匹配逻辑(TryMatch)
        /// <summary>
        /// Returns at once when there are no members. Otherwise it queues five team loads per
        /// member into one MultiTask and awaits them together; for example, 10 members give 50
        /// loads.
        /// </summary>
        public async ETTask LoadMembersTeam()
        {
            var members = self.Data.Members;
            if (members.Count <= 0) return;

            // 加载玩家队伍数据
            using (var task = MultiTask.Create())
            {
                foreach (AreaGodFallMember member in members.Values)
                {
                    task.Add(LoadMemberTeam(member, TeamType.AreaGodFall1));
                    task.Add(LoadMemberTeam(member, TeamType.AreaGodFall2));
                    task.Add(LoadMemberTeam(member, TeamType.AreaGodFall3));
                    task.Add(LoadMemberTeam(member, TeamType.AreaGodFall4));
                    task.Add(LoadMemberTeam(member, TeamType.AreaGodFall5));
                }
                await task.Run();
            }
        }

        /// <summary>
        /// 为成员加载队伍
        /// </summary>
        /// <param name="member"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public async ETTask LoadMemberTeam(AreaGodFallMember member, TeamType type)
        {
            // If no team comes back, the member keeps whatever snapshot it already had, such as
            // the one submitted on joining.
            if (await GetTeamAsync(member.Guid, type) is { } team)
            {
                switch (type)
                {
                    case TeamType.AreaGodFall1:
                        member.Team1 = team;
                        break;
                    case TeamType.AreaGodFall2:
                        member.Team2 = team;
                        break;
                    case TeamType.AreaGodFall3:
                        member.Team3 = team;
                        break;
                    case TeamType.AreaGodFall4:
                        member.Team4 = team;
                        break;
                    case TeamType.AreaGodFall5:
                        member.Team5 = team;
                        break;
                }
            }
        }
        
        /// <summary>
        /// 进行一次匹配
        /// </summary>
        /// <returns></returns>
        private async ETTask TryMatch()
        {
            // The neighbour scans below assume Members is ordered by score from highest to lowest.
            // Walking upward from i stops at the first lower score, and walking downward stops at
            // the first score that is not lower.
            var profile = self.Data;
            var members = profile.Members;
            // 刷新成员列表
            members.RefreshMembers(true);
            
            var list = new List<AreaGodFallMember>();

            var emptyMemCount = 0;
            foreach (var member in members.Members)
            {
                // A member with any of its five teams empty is counted and left out of matching
                // completely. This applies even in one-team tiers, where the member would only
                // field some of those teams.
                var emptyTeam = CheckTeamIsEmpty(member.Team1) || CheckTeamIsEmpty(member.Team2)
                                || CheckTeamIsEmpty(member.Team3) || CheckTeamIsEmpty(member.Team4)
                                || CheckTeamIsEmpty(member.Team5);

                if (emptyTeam)
                {
                    emptyMemCount += 1;
                }
                // 只将参与本轮匹配的成员加入候选名单
                else if (AreaGodFallState.CanMatch(self.Timer.State, member.JoinState))
                {
                    list.Add(member);
                }
            }

            if (emptyMemCount > 0)
            {
                Trace($"本轮次匹配发现{emptyMemCount}个成员存在空队伍");
            }

            Trace($"开始匹配{list.Count}个成员");
            int total = list.Count;
            // Marks where the bottom fifth of the candidate list starts. For example, 10
            // candidates give index 8, so rank-major-1 members at indexes 8 and 9 always get
            // robots; 3 candidates give (int)2.4, which is 2.
            int bottomIndex = (int)(total * 0.8);  // 靠近末尾的20%的位置

            
            for (var i = 0; i < list.Count; i++)
            {
                // 成员1
                var member = list[i];
                var score = member.Score;

                // True only when the member is now in major tier 1 and below the tier recorded in
                // PrevRankMajor. Such a member is sent to robots once it has any losing streak.
                var dropped = member.RankMajor < member.PrevRankMajor && member.RankMajor == 1;
                
                // 分数不低于成员1的候选
                var upList = new List<AreaGodFallMember>();
                // Collects higher-or-equal neighbours within 150 points, skipping further ones
                // without stopping. For example, with score 1200, an entry above at 1300 is added,
                // 1400 is passed over, and the scan ends at the first entry below 1200.
                for (var j = i - 1; j >= 0; j--)
                {
                    var target = list[j];
                    if (target != member)
                    {
                        // 优先选择比自己高的分数
                        if (target.Score >= score && target.Score <= score + 150)
                        {
                            upList.Add(target);
                        }
                        else if (target.Score < score)
                        {
                            break;
                        }
                    }
                }
                // 分数低于成员1的候选
                var downList = new List<AreaGodFallMember>();
                // Mirror scan downward, collecting scores in the range [score - 150, score).
                for (var j = i + 1; j < list.Count; j++)
                {
                    var target = list[j];
                    if (target != member)
                    {
                        if (target.Score < score && target.Score >= score - 150)
                        {
                            downList.Add(target);
                        }
                        else if (target.Score >= score)
                        {
                            break;
                        }
                    }
                }
                // 如果没有优先候选，默认挑1个相邻玩家
                if (upList.Count == 0)
                {
                    // Fallback: if nobody was within range above, take only the nearest strictly
                    // higher score, wherever it is.
                    for (var j = i - 1; j >= 0; j--)
                    {
                        var target = list[j];
                        if (target != member && target.Score > score)
                        {
                            upList.Add(target);
                            break;
                        }
                    }
                }
                if (downList.Count == 0)
                {
                    // The number of fallback lower picks depends on the upper side. If upList is
                    // still empty, two lower members are taken; otherwise only one is. For
                    // example, a top-ranked member with no one above ends up with two downward
                    // candidates.
                    var only2 = upList.Count == 0 ? 2 : 1;
                    for (var j = i + 1; j < list.Count; j++)
                    {
                        var target = list[j];
                        if (target != member && target.Score < score)
                        {
                            downList.Add(target);
                            only2--;
                            if (only2 <= 0) break;
                        }
                    }
                }
                // 如果候选还不足3个，则向上下扩展范围
                if (upList.Count < 3)
                {
                    // Widens the upper window to (score + 150, score + 600] until there are three
                    // candidates. The Guid check keeps any member from being added twice.
                    for (var j = i - 1; j >= 0 && upList.Count < 3; j--)
                    {
                        var target = list[j];
                        if (target != member && target.Score > score + 150 && target.Score <= score + 600)
                        {
                            var exist = false;
                            for (int k = 0; k < upList.Count; k++)
                            {
                                if (upList[k].Guid == target.Guid)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (!exist)
                            {
                                upList.Add(target);
                            }
                        }
                    }
                }
                if (downList.Count < 3)
                {
                    for (var j = i + 1; j < list.Count && downList.Count < 3; j++)
                    {
                        var target = list[j];
                        if (target != member && target.Score < score - 150 && target.Score >= score - 600)
                        {
                            var exist = false;
                            for (int k = 0; k < downList.Count; k++)
                            {
                                if (downList[k].Guid == target.Guid)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (!exist)
                            {
                                downList.Add(target);
                            }
                        }
                    }
                }

                // 第一场对手：成员使用Team1或Team3
                if (!member.Enemy1.ContainsKey("guid"))
                {
                    // Matching is one-sided: it fills only this member's own Enemy slots and never
                    // writes the opponent's. The first fight uses mteam 1 in one-team tiers and 3
                    // otherwise. The opponent's team index is randomly selected from the listed
                    // values for the same tier test.
                    var enemyGuid = GetMatchGuid(member.WinStreak, member.LoseStreak, member.RankMajor, upList, downList, bottomIndex, dropped, i);
                    // The literal "robot" is the opponent sentinel. TeamBattle later recognises it
                    // and builds a generated team instead of looking up a member.
                    if (enemyGuid == "robot")       // 对手是机器人
                    {
                        member.Enemy1.SetString("guid", "robot");
                        member.Enemy1.SetInt("eteam", 1);
                    }
                    else                            // 对手是玩家
                    {
                        member.Enemy1.SetString("guid", enemyGuid);
                        member.Enemy1.SetInt("eteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? RandomX.I.Select(1, 2) : RandomX.I.Select(3, 5));
                    }
                    member.Enemy1.SetInt("mteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? 1 : 3);
                    // Reassigning Enemy1 to itself runs its property setter after the in-place
                    // edits. The same write-back follows every Enemy edit in this file.
                    member.Enemy1 = member.Enemy1;
                }   
                // 第二场对手：成员使用Team2或Team4
                if (!member.Enemy2.ContainsKey("guid"))
                {
                    // Removes the first opponent from both candidate lists so that the second pick
                    // differs from it, unless the fallback produces a robot again.
                    upList.RemoveAll((c) => c.Guid == member.Enemy1.QueryString("guid"));
                    downList.RemoveAll((c) => c.Guid == member.Enemy1.QueryString("guid"));
                    var enemyGuid = GetMatchGuid(
                        winStreak: member.WinStreak,
                        loseStreak: member.LoseStreak,
                        rankMajor: member.RankMajor,
                        upList: upList,
                        downList: downList,
                        bottomIndex: bottomIndex,
                        dropped: dropped,
                        i: i);
                    if (enemyGuid == "robot")       // 对手是机器人
                    {
                        member.Enemy2.SetString("guid", "robot");
                        member.Enemy2.SetInt("eteam", 1);
                    }
                    else                            // 对手是玩家
                    {
                        member.Enemy2.SetString("guid", enemyGuid);
                        member.Enemy2.SetInt("eteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? RandomX.I.Select(1, 2) : RandomX.I.Select(3, 5));
                    }
                    member.Enemy2.SetInt("mteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? 2 : 4);
                    member.Enemy2 = member.Enemy2;
                }
                // 第三场对手：Team5 只在非单队段位时对战
                if (!member.Enemy3.ContainsKey("guid") && !GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor))
                {
                    // The third fight exists only outside one-team tiers, and it always uses the
                    // member's Team5. The second opponent is removed from the candidates before
                    // picking.
                    upList.RemoveAll((c) => c.Guid == member.Enemy2.QueryString("guid"));
                    downList.RemoveAll((c) => c.Guid == member.Enemy2.QueryString("guid"));
                    var enemyGuid = GetMatchGuid(
                        winStreak: member.WinStreak,
                        loseStreak: member.LoseStreak,
                        rankMajor: member.RankMajor,
                        upList: upList,
                        downList: downList,
                        bottomIndex: bottomIndex,
                        dropped: dropped,
                        i: i);
                    if (enemyGuid == "robot")       // 对手是机器人
                    {
                        member.Enemy3.SetString("guid", "robot");
                        member.Enemy3.SetInt("eteam", 1);
                    }
                    else                            // 对手是玩家
                    {
                        member.Enemy3.SetString("guid", enemyGuid);
                        member.Enemy3.SetInt("eteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? RandomX.I.Select(1, 2) : RandomX.I.Select(3, 5));
                    }
                    member.Enemy3.SetInt("mteam", 5);
                    member.Enemy3 = member.Enemy3;
                }
            }
        }

        private string GetMatchGuid(int winStreak, int loseStreak, int rankMajor, List<AreaGodFallMember> upList, List<AreaGodFallMember> downList, int bottomIndex, bool dropped, int i)
        {
            // Starts with an even up/down coin flip. If the chosen side is empty, it falls back to
            // the other side. If both sides are empty, or the member is a bottom or dropped tier-1
            // member, the result is a robot.
            var upW = 1;
            var downW = 1;
            var targetUp = RandomX.I.Next(upW + downW) < upW ? true : false;
            var streak = winStreak >= 3 || (loseStreak >= 3 ? true : false);
            var list = (targetUp && upList.Count > 0 || downList.Count == 0) ? upList : downList;

            var isBottomRobot = (rankMajor == 1 && i >= bottomIndex) || (dropped && loseStreak >= 1);

            // 先考虑假人
            if (list.Count == 0 || isBottomRobot)
            {
                return "robot";
            }

            var index = 0;
            // With a streak of three or more, or only one candidate, the side is re-rolled using
            // config weights (index 0 for down, index 1 for up) and a uniform index is picked. A
            // win streak above 0 uses the win table; otherwise the lose table is used, even at
            // zero.
            if (streak || list.Count == 1)
            {
                // 连胜或连败的玩家，按配置权重随机上段或下段
                var weight = winStreak > 0 ? GodFallStreakConfigCategory.Instance.GetWinWeight(winStreak) : GodFallStreakConfigCategory.Instance.GetLoseWeight(loseStreak);
                downW = weight[0];
                upW = weight[1];
                targetUp = RandomX.I.Next(upW + downW) < upW ? true : false;
                list = (targetUp && upList.Count > 0 || downList.Count == 0) ? upList : downList;
                index = RandomX.I.Next(list.Count);
            }
            else
            {
                // 否则 60%概率选前半段
                var checkUpDownType = RandomX.I.Next(100) < 60;
                // Without a streak, there is a 60% chance of picking from the front half of the
                // chosen list and a 40% chance of picking from the back. For example, with Count
                // 5, the front range starts at 0 and the back range starts at Min(3, 4) = 3, so
                // index 2 is not reachable.
                if (checkUpDownType)    // 前半段
                {
                    index = RandomX.I.Next(0, list.Count / 2);
                }
                else                    // 后半段
                {
                    index = RandomX.I.Next(Math.Min(list.Count / 2 + 1, list.Count - 1), list.Count);
                }
            }
            var target = list[index];
            return target.Guid;
        }
        #endregion
       
        #region 战斗逻辑

        /// <summary>
        /// 开始战斗
        /// </summary>
        /// <param name="round"></param>
        /// <returns></returns>
        private async ETTask TryBattle(int round, int state)
        {
            // Works on a copy of the member list and fights in batches of 30, so 75 members run as
            // 30, 30 and 15. Each member's own fights run one after another inside MemberBattle.
            var members = self.Data.Members;
            // 依次按顺序执行战斗
            var list = new List<AreaGodFallMember>(members.Members);
            var index = 0;
            while (index < list.Count)
            {
                using (var task = MultiTask.Create())
                {
                    var max = Math.Min(index + 30, list.Count);
                    for (var i = index; i < max; i ++)
                    {
                        var member = list[i];
                        task.Add(MemberBattle(member));
                    }

                    await task.Run();
                }
                index += 30;
            }

            async ETTask MemberBattle(AreaGodFallMember member)
            {
                // A fight is pending when an opponent is assigned and not yet flagged done. This
                // lets a repeated sub-round tick skip fights that already finished.
                var fight1 = member.Enemy1.ContainsKey("guid") && !member.Enemy1.QueryBoolean("done");
                var fight2 = member.Enemy2.ContainsKey("guid") && !member.Enemy2.QueryBoolean("done");
                var fight3 = member.Enemy3.ContainsKey("guid") && !member.Enemy3.QueryBoolean("done");

                if (fight1)
                {
                    var enemy = member.Enemy1;
                    await TeamBattle(member, enemy.QueryString("guid"), enemy.QueryInt("mteam"), enemy.QueryInt("eteam"));
                }
                if (fight2)
                {
                    var enemy = member.Enemy2;
                    await TeamBattle(member, enemy.QueryString("guid"), enemy.QueryInt("mteam"), enemy.QueryInt("eteam"));
                }
                if (fight3)
                {
                    var enemy = member.Enemy3;
                    await TeamBattle(member, enemy.QueryString("guid"), enemy.QueryInt("mteam"), enemy.QueryInt("eteam"));
                }
            }

            /// <summary>
            /// 队伍战斗
            /// </summary>
            /// <param name="ma">玩家</param>
            /// <param name="guid">对手ID，</param>
            /// <param name="mteam"></param>
            /// <param name="eteam"></param>
            async ETTask TeamBattle(AreaGodFallMember ma, string guid, int mteam, int eteam)
            {
                // A robot fight has no opponent member (mb is null). The robot team is generated
                // from the sentinel guid and this member's team index.
                var isRobot = guid == "robot";
                AreaGodFallMember mb;
                DData result;
                if (isRobot)
                {
                    mb = null;
                    result = await TryStartBattle(
                        IdGenerater.GenerateId(), 
                        GetTeamByIndex(ma, mteam),
                        GetRandomRobot(guid, mteam));
                }
                else
                {
                    mb = members.GetMember(guid);
                    // If the opponent is no longer in the container, this returns before the done
                    // flag is set, so the fight stays pending for a later tick.
                    if (ma == null || mb == null) return;
                    result = await TryStartBattle(IdGenerater.GenerateId(), GetTeamByIndex(ma, mteam), GetTeamByIndex(mb, eteam));
                }

                var isWin = result.QueryBoolean("iswin");
                // Only the attacker's score, streaks and tier change here. The opponent's record
                // is untouched by this fight.
                var change = CalcMemberScoreAndRank(ma, mb, isWin, isRobot);
                
                #region 战报

                var time = DateMgr.Game.Now;
                
                // 临时战报
                var battle = new AreaGodFallBattle();
                // The figure lookup uses the opponent guid, which is "robot" for robot fights. The
                // defender name, icon, frame and dist values all come from it, falling back to
                // empty or 0.
                var figure0 = await Api.Figure.GetAsync(guid);
                battle.Attacker   = ma.Guid;
                battle.AtkName    = string.Empty;
                battle.AtkPower   = GetTeamByIndex(ma, mteam)?.QueryLong("Power") ?? 0;
                battle.Defender   = mb?.Guid ?? string.Empty;
                battle.DefName    = figure0?.QueryString("n") ?? string.Empty;
                if (!isRobot)
                    battle.DefPower = GetTeamByIndex(mb, eteam)?.QueryLong("Power") ?? 0;
                battle.IsWin      = isWin;
                var godFall = BattleResult.GetGodFallBattleResult(battle, 0);
                result.Set("GodFall", godFall);
                SendBattleSimpleResult(state, ma.Guid, round, mteam, isWin, ma.Score, change, mb?.Guid ?? string.Empty);
                
                // 战报保存到Log，前端不可见
                LogBattle(
                    battle.Attacker,
                    battle.DefName,
                    state,
                    time,
                    battle.IsWin,
                    battle.Defender,
                    result,
                    isRobot,
                    ma.Score,
                    change,
                    figure0?.QueryInt("ic") ?? 0,
                    figure0?.QueryInt("hf") ?? 0,
                    round,
                    mteam,
                    figure0?.QueryInt("dist") ?? 0
                );

                #endregion
                
                // Maps the team index back to its slot, mirroring TryMatch: 1 or 3 go to Enemy1, 2
                // or 4 to Enemy2, and 5 to Enemy3.
                if (mteam == 1 || mteam == 3)
                {
                    ma.Enemy1.SetBoolean("done", true);
                    ma.Enemy1 = ma.Enemy1;
                }
                else if (mteam == 2 || mteam == 4)
                {
                    ma.Enemy2.SetBoolean("done", true);
                    ma.Enemy2 = ma.Enemy2;
                }
                else if (mteam == 5)
                {
                    ma.Enemy3.SetBoolean("done", true);
                    ma.Enemy3 = ma.Enemy3;
                }
            }

            void LogBattle(string target, string name, int state, long time, bool isWin, string opponent, DData record, bool isRobot, int score, int change, int icon, int frame, int round, int teamIndex, int distId)
            {
                // Forwards the battle record to LogRecord under a fixed tag.
                LogRecord("p22", target, name, state, time, isWin, opponent, record, isRobot, score, change, icon, frame, round, teamIndex, distId);
            }
        }

        /// <summary>
        /// 随机一个假人
        /// </summary>
        /// <returns></returns>
        public DData GetRandomRobot(string guid, int teamType)
        {
            // Builds a full generated team. It has a flagship (slot 10000, unit 90001, level 80),
            // a random shape, three parts from the robot config arrays, orange guards and one
            // orange charger. Disabled robot units are filtered out first. Every pick comes from a
            // random source seeded with the guid's UID plus the team index.
            var team = new DData();

            int level = 80;
            int cLevel = 255;
            int ecLevel = 255;
            
            int quality  = 5;
            int eQuality = 5;

            var slotInfos = new List<DData>();
            using (var random = RandomX.Get(RadixHelper.UID(guid) + teamType))
            {
                // 旗舰
                slotInfos.Add(new DData("Slot", 10000, "UnitId", 90001, "Level", level));
                team.Add("Shape", CommonConfig.RobotShape[random.Next(CommonConfig.RobotShape.Length)]);

                // 机甲
                slotInfos.Add(SingleComponent<SlotHelper>.Instance.BuildSlot(301, CommonConfig.RobotArmy[random.Next(CommonConfig.RobotArmy.Length)], level, 2));
                // 装甲
                slotInfos.Add(SingleComponent<SlotHelper>.Instance.BuildSlot(304, CommonConfig.RobotArmor[random.Next(CommonConfig.RobotArmor.Length)], level, 2));
                // 炮塔
                slotInfos.Add(SingleComponent<SlotHelper>.Instance.BuildSlot(302, CommonConfig.RobotTurret[random.Next(CommonConfig.RobotTurret.Length)], level, 2));

                var idList = new List<int>();

                //守卫机器人为橙色守卫
                idList = UnitConfigCategory.Instance.GetUnitIdList(UnitType.Guard, Quality.Orange, true);
                for (int k = idList.Count - 1; k >= 0; k--)
                {
                    if (UnitConfigCategory.Instance.GetRobotDisable(idList[k]))
                    {
                        idList.RemoveAt(k);
                    }
                }
                // Picks guard indexes from the filtered list. Each result i maps to
                // GuardRoboteSlot[i] and gets level 255 and quality 5.
                var numbers = random.SelectNFromM(idList.Count, 4);
                for (var i = 0; i < numbers.Length; i++)
                {
                    var lv = cLevel;
                    var qu = quality;
                    slotInfos.Add(new DData(
                        "Slot", GlobalConstant.GuardRoboteSlot[i],
                        "UnitId", idList[numbers[i]],
                        "Level", lv,
                        "Quality", qu,
                        "HolyItemLv", 0
                    ));
                }

                //辅助机器人为橙色辅助
                idList.Clear();
                idList = UnitConfigCategory.Instance.GetUnitIdList(UnitType.Charger, Quality.Orange, true);
                for (int k = idList.Count - 1; k >= 0; k--)
                {
                    if (UnitConfigCategory.Instance.GetRobotDisable(idList[k]))
                    {
                        idList.RemoveAt(k);
                    }
                }
                // The charger uses the same filter and draws one pick, placed in
                // ChargerRoboteSlot[i].
                var helpers = random.SelectNFromM(idList.Count, 1);
                for (var i = 0; i < helpers.Length; i++)
                {
                    var lv = ecLevel;
                    var qu = eQuality;
                    slotInfos.Add(new DData(
                        "Slot", GlobalConstant.ChargerRoboteSlot[i],
                        "UnitId", idList[helpers[i]],
                        "Level", lv,
                        "Quality", qu,
                        "HolyItemLv", 0
                    ));
                }

                team.Add("Icon", 30001);
            }
            team.Add("TeamType", TeamType.Unknown);
            team.Add("SlotInfos", slotInfos);
            // Wrapped under "team" so that CheckTeamIsEmpty and ComparePower read it the same way
            // as a player's stored team.
            return new DData
            (
                "team", team
            );
        }
        #endregion

        void SendBattleSimpleResult(int state, string guid, int round, int teamIndex, bool isWin, int score, int change, string enemy)
        {
            // Pushes a compact result to the attacker. The keys are t for time, r for round, i for
            // team index, w for win, s for new score, c for change and e for enemy guid.
            var data = new DData();
            data.Set("t", DateMgr.Local.Now);
            data.Set("state", state);
            data.Set("r", round);
            data.Set("i", teamIndex);
            data.Set("w", isWin);
            data.Set("s", score);
            data.Set("c", change);
            data.Set("e", enemy);
            Push(guid, "GodFallBattleResult", data);
        }

        DData GetTeamByIndex(AreaGodFallMember member, int teamIndex)
        {
            // Indexes 1 to 5 map to Team1 through Team5. Any other index gives null, which
            // CheckTeamIsEmpty and ComparePower treat as an absent team.
            switch (teamIndex)
            {
                case 1:
                    return member.Team1;
                case 2:
                    return member.Team2;
                case 3:
                    return member.Team3;
                case 4:
                    return member.Team4;
                case 5:
                    return member.Team5;
                default:
                    return null;
            }
        }

        private async ETTask<DData> TryStartBattle(long seed, DData teamA, DData teamB)
        {
            var battleResult = await StartBattle(seed, teamA, teamB);
            return battleResult;
        }

        /// <summary>
        /// 开始战斗
        /// </summary>
        /// <returns></returns>
        private async ETTask<DData> StartBattle(long seed, DData teamA, DData teamB)
        {
            // Empty teams skip the battle query. An empty attacker always loses, an empty defender
            // always loses to the attacker, and because the attacker is checked first, two empty
            // teams count as a loss.
            if (CheckTeamIsEmpty(teamA))
            {
                return new DData("iswin", false);
            }

            if (CheckTeamIsEmpty(teamB))
            {
                return new DData("iswin", true);
            }

            // Makes at most two queries. After a second failure or a null reply, it logs and
            // decides by power. A thrown exception also ends in the power comparison. On success,
            // the returned "logDb" data becomes the result that TeamBattle reads "iswin" from.
            var retry = 2;
            try
            {
                while (retry > 0)
                {
                    var data = new DData
                    (
                        "seed", seed,
                        "team", teamA, 
                        "eteam", teamB
                    );
                    var rp = await BattleHelper.QueryBattle(BattleType.GodFall, data);
                    if (rp == null || !ErrType.IsSuccess(rp))
                    {
                        if (--retry > 0)
                            continue;

                        Log.Error(rp?.ToString() ?? $"[GodFall]战斗错误，无返回 : {data}");
                        return ComparePower(teamA, teamB);
                    }

                    return rp.QueryData("logDb");
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return ComparePower(teamA, teamB);
        }

        private bool CheckTeamIsEmpty(DData team)
        {
            if (team == null)
            {
                return true;
            }

            // Slots are read from the nested "team" object. A missing object or an empty list
            // counts as empty.
            var slots = team.QueryData("team")?.QueryDataList("SlotInfos", false);
            if (slots == null || slots.Count == 0)
            {
                return true;
            }

            foreach (DData data in slots)
            {
                var slot = data.QueryInt("Slot");
                // Because && binds tighter than ||, a slot counts when it is in 101 to 106 or
                // equals 201. A team with none of these counts as empty.
                if (slot >= 101 && slot <= 106 || slot == 201)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 对比战力
        /// </summary>
        /// <param name="teamA"></param>
        /// <param name="teamB"></param>
        /// <returns></returns>
        private DData ComparePower(DData teamA, DData teamB)
        {
            // The defender is checked first, so two null teams give a win. Ties in power go to the
            // attacker. If either power is null because "team" is missing, the lifted >= is false
            // and the result is a loss.
            if (teamB == null)
            {
                return new DData("iswin", true);
            }

            if (teamA == null)
            {
                return new DData("iswin", false);
            }

            var powerA = teamA.QueryData("team")?.QueryLong("Power", 0);
            var powerB = teamB.QueryData("team")?.QueryLong("Power", 0);
            var iswin  = powerA >= powerB;
            return new DData
            (
                "iswin", iswin
            );
        }

        private int CalcMemberScoreAndRank(AreaGodFallMember ma, AreaGodFallMember mb, bool isWin, bool isRobot)
        {
            int oldScore = ma.Score;
            // Against a robot, the reference score is the member's own, so the score gap is 0. For
            // example, a robot win below 4900 gives 32 points.
            int scoreInGroup = mb == null || isRobot ? ma.Score : mb.Score; //对应同种队伍匹配的玩家分数。

            if (isWin)
            {
               
                int kValue;                                                                       //胜者分数增幅系数。
                if (oldScore < 4900)  //战前分数低于4900的玩家
                {
                    // For example, with a 1200 player beating a 1300 opponent, ceil(-100 / 50) =
                    // -2, so kValue = 34, clamped to the range 5 to 60. Beating a 1500 opponent
                    // from 1700 gives 32 - 4 = 28.
                    kValue = 32 - (int)Math.Ceiling((float)(oldScore - scoreInGroup) / 50);       //分数增幅系数
                    kValue = Math.Max(5, kValue);
                    kValue = Math.Min(60, kValue);
                }
                else
                {
                    kValue = 17 - (int)Math.Ceiling((float)(oldScore - scoreInGroup) / 50); 
                    kValue = Math.Max(5, kValue);
                    kValue = Math.Min(40, kValue);
                }
                
                ma.Score += kValue;
                ma.WinStreak += 1;
                ma.LoseStreak = 0;
            }
            else //失败
            {
                
                int kValue;                                                                //失败者分数减值系数。
                if (oldScore < 4900)  //战前分数低于4900的玩家
                {
                    // For example, with a 1200 player losing to 1300, kValue = 9 + ceil(-1) = 8,
                    // clamped to 5 to 40. From 5000 and above, the base is 7 and the clamp is 3 to
                    // 30.
                    kValue = 9 + (int)Math.Ceiling((float)(oldScore - scoreInGroup) / 100);//分数减值系数
                    kValue = Math.Max(5, kValue);
                    kValue = Math.Min(40, kValue);
                }
                else
                {
                    kValue = 7 + (int)Math.Ceiling((float)(oldScore - scoreInGroup) / 100);
                    kValue = Math.Max(3, kValue);
                    kValue = Math.Min(30, kValue);
                }

                ma.Score -= kValue;
                // Score never drops below 1000, which is also the join score.
                if (ma.Score < 1000)
                {
                    ma.Score = 1000;
                }

                ma.LoseStreak += 1;
                ma.WinStreak = 0;

            }

            
            // 分段下标，以此为依据切换对手
            var rankConfig       = GodFallRankConfigCategory.Instance.GetConfig(ma.Score);
            var rankMajor          = rankConfig?.RankMajor ?? 0;
            var rankMinor          = rankConfig?.RankMinor ?? 0;
            // PrevRankMajor moves only when the tier rises, so it holds the tier from before the
            // latest promotion. TryMatch compares against it to detect members who have fallen
            // back to tier 1.
            if (rankMajor > ma.RankMajor)
            {
                ma.PrevRankMajor = ma.RankMajor;
            }
            ma.RankMajor        = rankMajor;
            ma.RankMinor        = rankMinor;

            // 更新积分排行榜
            var id = AreaGodFallConfig.GetRankIdByService(Service);
            // Writes the new score to this service's board, keyed by the season's timer start.
            TryInsert(id, ma.Guid, ma.Score, self.Timer.StartTime, 0);
 
            // Returns the applied change rather than kValue. For example, 1003 losing 9 is clamped
            // to 1000, so the result is -3.
            return ma.Score - oldScore;
        }

        /// <summary>
        /// Reads the timer directly, so it requires a live timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InSeason() => AreaGodFallState.InSeason(self.Timer.State);


        #region ServerCommand
        [ServerCommand(10201)]
        public async ETTask<DData> G2AS_AREA_GODFALL_JOIN(DData args)
        {
            // Joining outside the season is rejected with a common error key.
            if (!InSeason())
                return ResponseUtil.CommonError("CastleTrainCamp_DontInSeason");
            
            var isMeUid = RadixHelper.UID(args.QueryLong("me"));
            var p1      = args.QueryData("p1");
            var p2      = args.QueryData("p2");
            var p3      = args.QueryData("p3");
            var p4      = args.QueryData("p4");
            var p5      = args.QueryData("p5");

            var members = self.Data.Members;
            
            // 报名参加
            var member = members.GetMember(isMeUid);
            // A repeat join returns the existing state and score, and the team snapshots sent with
            // it are ignored.
            if (member != null)
            {
                return new DData("state", member.JoinState, "score", member.Score);
            }

            // A new member stores the five submitted teams as given. Null entries stay null until
            // LoadMembersTeam replaces them.
            member       = Join(members, isMeUid);
            member.Team1 = p1;
            member.Team2 = p2;
            member.Team3 = p3;
            member.Team4 = p4;
            member.Team5 = p5;
            return new DData
            (
                "state", member.JoinState, "score", member.Score
            );
        }
        #endregion
        
        #region Auxiliary

        /// <summary>
        /// 将成员加入
        /// </summary>
        /// <returns></returns>
        AreaGodFallMember Join(AreaGodFallMemberContainer members, string guid)
        {
            // The join state comes from the current timer state, and CanMatch later compares it to
            // decide which sub-rounds include this member. The score starts at 1000.
            var member           = members.NewMember(guid, AreaGodFallState.GetJoinState(self.Timer.State), 1000);
            var rankConfig       = GodFallRankConfigCategory.Instance.GetConfig(member.Score);
            member.RankMajor     = rankConfig?.RankMajor ?? 0;
            member.RankMinor     = rankConfig?.RankMinor ?? 0;
            // Starting PrevRankMajor equal to RankMajor means a new member is never flagged as
            // dropped.
            member.PrevRankMajor = member.RankMajor;
            return member;
        }

        /// <summary>
        /// 移除成员，不再竞争排行
        /// </summary>
        /// <returns></returns>
        public async ETTask<string> RemoveMember(string guid)
        {
            // Returns null when the guid is not a member. Otherwise it removes the member through
            // DelRobotMember, deletes the guid from this season's service board, and returns a
            // text summary with the delete result.
            var members = self.Data.Members;
            var member = members.GetMember(guid);
            if (member == null)
            {
                return null;
            }

            members.DelRobotMember(member);
            var id = AreaGodFallConfig.GetRankIdByService(Service);
            var result = await DeleteAsync(id, guid, self.Timer.StartTime);
            return $"{Service}已找到{guid}玩家，并执行删除操作，排行删除结果{result}";
        }

        /// <summary>
        /// Prefixes every event log with this proxy's Id and the timer's start description. The
        /// description is empty when there is no timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void Trace(string message) => Log.Event($"[AreaGodFall|{Id}({self.Timer?.StartTimeDesc ?? string.Empty})] {message}");

        #endregion
    }
}
