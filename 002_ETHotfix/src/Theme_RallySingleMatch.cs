/*
 * Runs a single rally match ladder. The first seven records of a rank query seed ranks 1 to 7 in
 * the shared module's working data; after that, DefeatOpponent moves winners up the ladder. Query
 * methods load that seed on demand while the data is not yet active. Each step mails daily rank
 * rewards and stop mails final rewards. Roles holding ranks 1 to 3 get a horn announcement on
 * sync, limited per role through m_PlayerHornTimes.
 */
using System;
using System.Collections.Generic;
using ETModel;
namespace ETHotfix
{
    [Theme(EThemeType.Theme_RallySingleMatch)]
    public class Theme_RallySingleMatch : Theme_RankHomoTask
    {
        /// <summary>
        /// Maps role guid to the LastOnlineTime stored when that role's last horn was sent; it is
        /// read by CheckHornType and the SyncModule check, and removed by ClearPlayerHornTime.
        /// </summary>
        private Dictionary<string, long> m_PlayerHornTimes = new Dictionary<string, long>();

        public RallySingleMatchModule Module { get; private set; }

        public override bool Support
        {
            get
            {
                return false;
            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            Module = ThemeComponentSystem.GetModule<RallySingleMatchModule>(
                SingleComponent<ThemeComponent>.Instance, "RallySingleMatch");
        }

        /// <summary>
        /// A horn is sent only to ranks 1 to 3, and at most once per distinct LastOnlineTime, so a
        /// role is announced again only after a new login.
        /// </summary>
        protected override void SyncModule(Role role)
        {
            // 公告
            if (CheckHornType(role.Guid))
            {
                var data = Module.GetWorking(ID);
                if (data != null && data.IsActive)
                {
                    int rank = data.GetRank(role.Guid);
                    if (rank > 0 && rank <= 3)
                    {
                        long time = role.Figure.LastOnlineTime;
                        long hornTime;
                        if (!m_PlayerHornTimes.TryGetValue(role.Guid, out hornTime) || hornTime != time)
                        {
                            m_PlayerHornTimes[role.Guid] = time;
                            Api.Horn.SendDist(HornType.RallyMatchChallenger, rank, role.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removing the entry makes the next CheckHornType return true for that role.
        /// </summary>
        public void ClearPlayerHornTime(string guid)
        {
            m_PlayerHornTimes.Remove(guid);
        }

        /// <summary>
        /// True when the role has no entry, or when DateMgr.Game.Now minus the stored time is 3600
        /// or more.
        /// </summary>
        private bool CheckHornType(string guid)
        {
            long hornTime;
            return !m_PlayerHornTimes.TryGetValue(guid, out hornTime) || DateMgr.Game.Now - hornTime >= 3600;
        }

        /// <summary>
        /// Left empty; scheduling does not start the module here, only OnStart does.
        /// </summary>
        protected override void OnScheduled(bool runInitEvent) {}

        protected override void OnStart(TimeScheduler scheduler)
        {
            ThemeModuleSystem.Start(Module, this);
            // Loading the ladder runs in the background; query methods also load it if they find
            // it inactive.
            StartModuleAsync().Coroutine();
        }

        protected override void OnStop(TimeScheduler scheduler)
        {
            ThemeModuleSystem.Stop(Module, this);
            // The module is stopped before the final rank rewards are mailed.
            BalanceStopRank();
        }

        protected override void OnStep(TimeScheduler scheduler)
        {
            base.OnStep(scheduler);
            // Daily rank rewards are mailed on every step after the base step runs.
            BalanceDayRank();
        }

        private async ETVoid StartModuleAsync()
        {
            await LoadTopMembersAsync();
        }

        private async ETTask LoadTopMembersAsync()
        {
            var data = Module.GetWorking(ID);
            // IsActive is checked again after the await, because another caller may have filled
            // the ladder while the query was running; this way the ranks are not set twice.
            if (!data.IsActive)
            {
                RankRecord[] records = await Api.Rank.QueryTopRecordsAsync(7, 7);
                // With fewer than 7 records, nothing is written and the data stays inactive, so
                // later queries try again.
                if (records == null || records.Length < 7)
                {
                    Log.EventRed($"主题活动({Name}/{ID}) 加载战力排行榜的玩家数量小于7个");
                    return;
                }
                if (!data.IsActive)
                {
                    for (int i = 0; i < records.Length; i++)
                    {
                        // Records are written in the order returned, as ranks 1 upward.
                        data.SetRank(i + 1, records[i].Guid);
                    }
                }
            }
        }

        public async ETTask<List<RoleFigureInfo>> GetTopListAsync()
        {
            var data = Module.GetWorking(ID);
            if (data != null)
            {
                if (!data.IsActive)
                {
                    await LoadTopMembersAsync();
                }
                if (data.IsActive)
                {
                    var records = data.GetRankRecords();
                    // Builds one figure entry per ranked guid, then resolves all of them in a
                    // single call.
                    List<RoleFigureInfo> result = new List<RoleFigureInfo>(records.Length);
                    foreach (var value in records)
                    {
                        string guid = value.Guid;
                        result.Add(new RoleFigureInfo { ActorId = RadixHelper.UID(guid), Guid = guid, });
                    }
                    await Api.Figure.ResolveAsync(result);
                    return result;
                }
            }
            return null;
        }

        public async ETTask<DData> GetTeamAsync(int rank)
        {
            var data = Module.GetWorking(ID);
            if (data != null)
            {
                if (!data.IsActive)
                {
                    await LoadTopMembersAsync();
                }
                if (data.IsActive)
                {
                    // An empty guid means nobody holds that rank.
                    string guid = data.GetRank(rank);
                    if (string.IsNullOrEmpty(guid))
                    {
                        return ResponseUtil.CommonError("Team_Query_Null");
                    }

                    DData opponent = await Api.Player.GetTeamAsync(guid, TeamType.TeamRallyMatch);
                    if (opponent == null)
                    {
                        return ResponseUtil.CommonError("Team_Query_Null");
                    }

                    // The response holds opponent and, when the figure lookup succeeds, a figure
                    // with icon, name and frame read from the ic, n and hf keys, where icon and
                    // frame default to 0.
                    DData response = new DData(2);
                    DData figure = await Api.Figure.GetAsync(guid);
                    if (figure != null)
                    {
                        DData model = new DData(3);
                        model.Set("icon", figure.QueryInt("ic", 0));
                        model.Set("name", figure.QueryString("n"));
                        model.Set("frame", figure.QueryInt("hf", 0));
                        response.Add("figure", model);
                    }
                    response.Add("opponent", opponent);

                    return response;
                }
            }
            return ResponseUtil.CommonError("Activity_NoOpen");
        }

        /// <summary>
        /// The challenger takes the target rank only if the expected opponent still holds it;
        /// otherwise the challenger has lost the race. If the challenger was ranked, the two swap:
        /// rank 5 beating rank 2 ends with the challenger at 2 and the opponent at 5.
        /// </summary>
        public string DefeatOpponent(string me, int rank, string opponent)
        {
            var data = Module.GetWorking(ID);
            if (data != null && data.IsActive)
            {
                string target = data.GetRank(rank);
                if (target != opponent)
                {
                    return "Rally_Match_Defeated";
                }
                int myRank = data.GetRank(me);
                if (myRank > 0)
                {
                    // An unranked challenger (rank 0) takes the slot, and the opponent is left
                    // without a rank.
                    data.SetRank(myRank, opponent);
                }
                data.SetRank(rank, me);
                // When the winner came from outside the top 3, the displaced opponent's horn entry
                // is cleared.
                if (myRank == 0 || myRank > 3)
                {
                    ClearPlayerHornTime(opponent);
                }
                return null;
            }
            return "Activity_NoOpen";
        }

        public async ETTask<int> QueryRankAsync(string role)
        {
            var data = Module.GetWorking(ID);
            if (data != null)
            {
                if (!data.IsActive)
                {
                    await LoadTopMembersAsync();
                }
                if (data.IsActive)
                {
                    // A return of 0 means the role holds no rank, and it is also what is returned
                    // when the ladder is missing or inactive.
                    return data.GetRank(role);
                }
            }
            return 0;
        }

        public async ETTask<RoleFigureInfo> GetTopModelAsync()
        {
            var data = Module.GetWorking(ID);
            if (data != null)
            {
                if (!data.IsActive)
                {
                    await LoadTopMembersAsync();
                }
                if (data.IsActive)
                {
                    string guid = data.GetRank(1);
                    if (!string.IsNullOrEmpty(guid))
                    {
                        var figure = new RoleFigureInfo { Guid = guid, };
                        await Api.Figure.ResolveAsync(figure);
                        return figure;
                    }
                }
            }
            return null;
        }

        private void DoRankBonus(RankBonusConfigCategory category, string title, string type)
        {
            // Reads the stored value for this theme's StartTime.
            RallyMatchData value = Module.GetValue(ID, StartTime);
            var records = value?.GetRankRecords();
            if (records != null)
            {
                // Mails are dated to the start of the current day.
                int now = DateMgr.Game.GetDayStartTime();
                Log.Event($"主题活动({Name}/{ID}) 进行{type}排行结算，结算时间[{GetTimeDesc(now)}]");
                foreach (var record in records)
                {
                    // Records are paid in order, and the loop stops at the first rank with no
                    // bonus config, so no record after it is paid.
                    var bonusCfg = category.GetRankBonus(ThemeId, record.Rank);
                    if (bonusCfg != null)
                    {
                        MailComponentSystem.Post(
                            Mail.Personal.Create(title, GetRankMailContent(record))
                                .SetAttach(bonusCfg.GetBonusList(), Name, false).SetSendTime(now), record.Guid);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                Log.EventRed($"主题活动({Name}/{ID}) 进行{type}排行结算，未有排行数据，跳过。");
            }
        }

        private void BalanceDayRank()
        {
            // Daily rewards use the daily bonus table and a localized title that includes the
            // theme name.
            DoRankBonus(RallyMatchDayBonusConfigCategory.Instance, Mail.Localize("Mail_ActivityTitleD", Name), "每日");
        }

        private void BalanceStopRank()
        {
            // Final rewards use the overall bonus table and the theme's rank mail title.
            DoRankBonus(RallyMatchBonusConfigCategory.Instance, GetRankMailTitle(), "最终");
        }
    }
}
