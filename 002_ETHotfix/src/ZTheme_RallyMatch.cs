/*
 * Runs a champion-challenge theme over a seven-seat ranking seeded from the top of the power
 * ranking. The ranking is loaded lazily, on module start and whenever a query finds the data
 * inactive, from local records or, if too few, from all zone servers. Challenges move seats
 * through DefeatOpponent. Each daily step and the final stop mail rank rewards from the stored
 * records using separate bonus config categories.
 */
namespace ETHotfix
{
    using ETModel;
    using System.Collections.Generic;

    /// <summary>
    /// 战区主题：冠军争霸
    /// </summary>
    public class ZTheme_RallyMatch : AZoneThemeModuleHandler<RallyMatchModule>
    {
        /// <summary>
        /// 模块名称
        /// </summary>
        protected override string ModuleName => "RallyMatch";

        /// <summary>
        /// 活动每日时间调月到达时间点
        /// </summary>
        /// <param name="scheduler"></param>
        protected override void OnStep(TimeScheduler scheduler)
        {
            // The base step runs before the daily settlement; stop below keeps the same order.
            base.OnStep(scheduler);
            BalanceDayRank();
        }

        /// <summary>
        /// 活动结束调度
        /// </summary>
        /// <param name="scheduler"></param>
        protected override void OnStop(TimeScheduler scheduler)
        {
            base.OnStop(scheduler);
            BalanceStopRank();
        }

        /// <summary>
        /// 异步通知活动开始
        /// </summary>
        protected override void OnStartModule()
        {
            // Fire-and-forget: the start hook returns before the ranking has loaded, so early
            // queries may trigger their own load.
            StartModuleAsync().Coroutine();
        }

        /// <summary>
        /// 异步启动模块
        /// </summary>
        private async ETVoid StartModuleAsync()
        {
            await LoadTopMembersAsync();
        }

        #region 排行榜

        /// <summary>
        /// 加载排行榜
        /// </summary>
        private async ETTask LoadTopMembersAsync()
        {
            // Loading is skipped once the data is active, so a seeded ranking is not overwritten
            // by a later load.
            var data = Module.GetWorking(ID);
            if (null != data && !data.IsActive)
            {
                const int maxMember = 7;

                // 战力7名：当前服已脱敏，加载全服的
                var members = await QueryTopAsync(maxMember);
                // Null means fewer than seven entries were found locally and across zones. The
                // ranking stays empty, and later queries retry the load.
                if (null == members)
                {
                    Log.EventRed($"主题活动({Name}/{ID}) 加载战力排行榜的玩家数量小于{maxMember}个");
                    return;
                }

                // 主题活动启动期间${maxMember}的玩家战力发生了变化，排名将不做修改
                if (!data.IsActive)
                {
                    // Checked again after the await because the data may have changed while
                    // waiting. Entries are written in list order as ranks 1 upwards.
                    for (int i = 0; i < members.Count; i++)
                    {
                        data.SetRank(i + 1, members[i].Guid);
                    }
                }
            }
        }

        /// <summary>
        /// 查询全服排行数据
        /// </summary>
        /// <returns></returns>
        public async ETTask<IList<IRankEntry>> QueryTopAsync(int num)
        {
            // 本区脱敏过的数据
            RankRecord[] records = await Api.Rank.QueryTopRecordsAsync((int)RankType.Power, num, 0);
            // Local records are used only if there are at least num of them; otherwise every zone
            // server is asked.
            if (null != records && records.Length >= num)
            {
                return records;
            }

            // 跨区脱敏数据
            var dists = await Api.Zone.SendDists(IMSGID.CMD_Z2Z_TOP_REQ, new DData("type", 7, "num", num));

            // Merges every server's reply into one list limited to num entries and sorted by
            // Score.
            var list = new LimitSortedList<IRankEntry>(num, v => (ulong)v.Score, false);
            foreach (var pair in dists)
            {
                var array = pair.Value.QueryArray<RankMember>("list", false);
                if (null != array)
                {
                    foreach (var member in array)
                    {
                        list.Add(member);
                    }
                }
            }

            // Returns null rather than a partial list, so callers only ever seed a full ranking.
            if (list.Count >= num)
            {
                return list;
            }

            return null;
        }

        /// <summary>
        /// 排行数据
        /// </summary>
        /// <returns></returns>
        public async ETTask<List<RoleFigureInfo>> GetTopListAsync()
        {
            // As in the other queries, an inactive ranking is loaded first and checked again,
            // since the load can fail and leave it inactive.
            if (IsWorking)
            {
                ThemeBaseData themeData = Module.GetWorking(ID);
                if (null != themeData)
                {
                    if (!themeData.IsActive)
                    {
                        await LoadTopMembersAsync();
                    }

                    if (themeData.IsActive)
                    {
                        RallyMatchData data = (RallyMatchData)themeData;
                        RankRecord[] records = data.GetRankRecords();
                        // ActorId is derived from the Guid through RadixHelper.UID, and the batch
                        // figure resolve then fills display data for each entry.
                        List<RoleFigureInfo> result = new List<RoleFigureInfo>(records.Length);
                        foreach (var record in records)
                        {
                            string guid = record.Guid;
                            result.Add(new RoleFigureInfo()
                            {
                                ActorId = RadixHelper.UID(guid),
                                Guid = guid
                            });
                        }

                        await Api.Figure.ResolveAsync(result);
                        return result;
                    }
                }
            }

            // Null when the theme is not working or the ranking could not be loaded.
            return null;
        }

        #endregion

        /// <summary>
        /// 击败对手
        /// </summary>
        /// <returns></returns>
        public string DefeatOpponent(string me, int rank, string opponent)
        {
            // Unlike the queries, this does not trigger a load, so challenges return
            // Activity_NoOpen until the ranking is active. It returns an error key name, or null
            // on success.
            if (IsWorking)
            {
                RallyMatchData data = Module.GetWorking(ID);
                if (null != data && data.IsActive)
                {
                    string guid = data.GetRank(rank);
                    // Rejects the challenge when the seat has changed hands since the client read
                    // it, so two challengers cannot both take it.
                    if (guid != opponent)
                    {
                        return "Rally_Match_Defeated";
                    }
                    
                    // A ranked challenger swaps seats with the opponent: me at rank 5 beating rank
                    // 2 leaves the opponent at 5 and me at 2. An unranked challenger (0) skips the
                    // first write and only takes the seat.
                    int first = data.GetRank(me);
                    if (first > 0)
                    {
                        data.SetRank(first, opponent);
                    }

                    data.SetRank(rank, me);
                    return null;
                }
            }

            return nameof(AppErrors.Activity_NoOpen);
        }

        /// <summary>
        /// 获取排行榜的队形
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public async ETTask<DData> GetTeamAsync(int rank)
        {
            if (IsWorking)
            {
                ThemeBaseData themeData = Module.GetWorking(ID);
                if (null != themeData)
                {
                    if (!themeData.IsActive)
                    {
                        await LoadTopMembersAsync();
                    }

                    if (themeData.IsActive)
                    {
                        RallyMatchData data = (RallyMatchData)themeData;

                        // An empty seat and a missing match team both produce Team_Query_Null.
                        string guid = data.GetRank(rank);
                        if (string.IsNullOrEmpty(guid))
                        {
                            return ResponseUtil.CommonError(nameof(AppErrors.Team_Query_Null));
                        }

                        var opponent = await Api.Player.GetTeamAsync(guid, TeamType.MatchTeam);
                        if (null == opponent)
                        {
                            return ResponseUtil.CommonError(nameof(AppErrors.Team_Query_Null));
                        }

                        DData response = new DData(2);

                        // 附加玩家的头像和名称
                        var role = await Api.Figure.GetAsync(guid);
                        // The figure block is optional; the opponent team is always included.
                        if (null != role)
                        {
                            var figure = new DData(3);
                            figure.Set("icon", role.QueryInt("ic"));
                            figure.Set("name", role.QueryString("n"));
                            figure.Set("frame", role.QueryInt("hf"));
                            response.Add("figure", figure);
                        }

                        response.Add("opponent", opponent);
                        return response;
                    }
                }
            }

            return ResponseUtil.CommonError(nameof(AppErrors.Activity_NoOpen));
        }

        /// <summary>
        /// 查询角色在战力排名的位置
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public async ETTask<int> QueryRankAsync(string role)
        {
            if (IsWorking)
            {
                ThemeBaseData themeData = Module.GetWorking(ID);
                if (null != themeData)
                {
                    if (!themeData.IsActive)
                    {
                        await LoadTopMembersAsync();
                    }

                    if (themeData.IsActive)
                    {
                        var data = (RallyMatchData) themeData;
                        // 0 means unranked, the same value DefeatOpponent treats as not ranked; it
                        // is also returned when the ranking is unavailable.
                        return data.GetRank(role);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// 获取擂主的建模
        /// </summary>
        /// <returns></returns>
        public async ETTask<RoleFigureInfo> GetTopModelAsync()
        {
            if (IsWorking)
            {
                ThemeBaseData themeData = Module.GetWorking(ID);
                if (null != themeData)
                {
                    if (!themeData.IsActive)
                    {
                        await LoadTopMembersAsync();
                    }

                    if (themeData.IsActive)
                    {
                        RallyMatchData data = (RallyMatchData) themeData;
                        // Rank 1 is the current champion; an empty seat returns null.
                        string guid = data.GetRank(1);
                        if (!string.IsNullOrEmpty(guid))
                        {
                            RoleFigureInfo figure = new RoleFigureInfo() {Guid = guid};
                            await Api.Figure.ResolveAsync(figure);
                            return figure;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 发放排行榜奖励
        /// </summary>
        /// <param name="category"></param>
        /// <param name="title">标题</param>
        /// <param name="type">结算类型</param>
        private void DoRankBonus(RankBonusConfigCategory category, string title, string type)
        {
            // Reads the data stored for this ID and StartTime through GetValue, not the working
            // entry used by the challenge methods.
            RallyMatchData data = Module.GetValue(ID, StartTime);
            RankRecord[] records = data?.GetRankRecords();
            if (null != records)
            {
                // Mails are stamped with today's day start time, which is also logged.
                int now = DateMgr.Game.GetDayStartTime();
                Log.Event($"主题活动({Name}/{ID}) 进行{type}排行结算，结算时间[{GetTimeDesc(now)}]");

                foreach (RankRecord record in records)
                {
                    // Settlement stops at the first record whose rank has no reward row for this
                    // theme, so the records after it get nothing.
                    RankBonusConfig config = category.GetRankBonus(ThemeId, record.Rank);
                    if (null == config)
                        break;

                    MailComponentSystem.Post(Mail.Personal
                        .Create(title, GetRankMailContent(record), null)
                        .SetAttach(config.GetBonusList(), Name, false)
                        .SetSendTime(now), record.Guid);
                }
            }
            else
            {
                Log.EventRed($"主题活动({Name}/{ID}) 进行{type}排行结算，未有排行数据，跳过。");
            }
        }

        /// <summary>
        /// 每日
        /// </summary>
        public void BalanceDayRank()
        {
            // Daily mails use a localized daily title; the final settlement uses the rank mail
            // title.
            DoRankBonus(RallyMatchDayBonusConfigCategory.Instance, Mail.Localize("Mail_ActivityTitleD", Name), "每日");
        }

        /// <summary>
        /// 最终
        /// </summary>
        public void BalanceStopRank()
        {
            DoRankBonus(RallyMatchBonusConfigCategory.Instance, GetRankMailTitle(), "最终");
        }
    }
}
