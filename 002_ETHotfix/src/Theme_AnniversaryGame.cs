/*
 * Runs the anniversary contest. Each challenge or sweep turns boss damage into score, sends that
 * score to the zone server for the player's camp, and only after success adds it to the player's
 * round, ranks it and pays stage rewards. A ChainTimer moves through assignment, battle and
 * balance states; on balance the first server of the zone asks the zone server to settle, and
 * DoCampSettlement mails personal and camp rank rewards. When the balanced stage changes,
 * unclaimed task and camp share rewards are paid and the round is reset; closing pays them as
 * well.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// ===周年庆活动 - 周年争夺赛===
    /// </summary>
    [ThemeHandler(CType = (int)ThemeSubType.AnniversaryGame)]
    public class Theme_AnniversaryGame : Theme_ThemeBoss
    {
        /// <summary>
        /// True while the timer is in an assignment state; CheckChallenge refuses challenges then.
        /// </summary>
        public bool IsAssigning => AnniversaryGameTimerState.IsAssignState(Timer.State);

        protected override void StartTimer()
        {
            // The earlier timer is disposed first, so only one handler keeps ticking.
            Timer?.Dispose();
            Timer = AnniversaryGameTimerConfig.CreateTimer(Config, StartTime);
            Timer.SetHandler(OnAnniversaryTimer).Start();
            // The rank date is set at start as well as on every tick, so it is valid before the
            // first state change.
            SetupRankDate(Timer);
        }

        private void OnAnniversaryTimer(ChainTimer timer)
        {
            SetupRankDate(timer);
            // Only balance states settle; other ticks just refresh the rank date.
            if (ThemeBossTimerState.IsBalanceState(timer.State))
            {
                Balance(RankDate);
            }
        }

        /// <summary>
        /// The empty body means the base sync step does not run for this activity.
        /// </summary>
        protected override void SyncRemote()
        {
        }

        protected override void OnOpen(Role role, Theme theme)
        {
            // Records the opening step as already seen, so the first OnStep does not count it as a
            // stage change.
            theme.TaskStep = theme.Step;
        }

        protected override void OnClose(Role role, Theme theme)
        {
            // 到期时兑现未领取的任务奖励和分享奖励
            if (IsServerActivated(theme))
            {
                DoExpiredBonus(role, theme);
            }
        }

        protected override void OnStep(Role role, Theme theme)
        {
            // Steps are compared by balanced stage, so several steps inside one stage pay nothing.
            // TaskStep holds the step seen on the previous call.
            int now = GetBalancedStage(theme.Step);
            if (now != GetBalancedStage(theme.TaskStep))
            {
                //切换阶段时兑现上一阶段的任务奖励和分享奖励, 本轮积分清零重打
                DoExpiredBonus(role, theme);

                if (theme is AnniversaryGame game)
                {
                    game.ResetRound();
                }
            }
            // Updated after the payout, so the next call compares against this step.
            theme.TaskStep = theme.Step;
        }

        private void DoExpiredBonus(Role role, Theme theme)
        {
            // Task rewards are given before the share query starts; the share payout completes
            // later.
            DoExpireTaskBonus(role, theme);
            DoShareBonus(role, theme);
        }

        private void DoShareBonus(Role role, Theme theme)
        {
            // Nothing is owed without a camp, some recorded boss damage and a stage the player
            // joined in.
            if (theme is not AnniversaryGame game || game.Camp <= 0 || game.BossDamage <= 0 || game.JoinStage <= 0)
            {
                return;
            }

            int camp = game.Camp;
            int stage = game.JoinStage;
            var targets = AnniversaryGameTargetConfigCategory.Instance.GetConfigs(ID);
            if (targets == null)
            {
                return;
            }

            bool haveUnbonus = false;
            // The claimed target numbers are copied before the async call, and the reply pays only
            // targets outside this list.
            List<int> bonusedNo = new List<int>();
            for (int i = 0; i < targets.Count; i++)
            {
                if (game.IsBonused(targets[i].No))
                {
                    bonusedNo.Add(targets[i].No);
                }
                else
                {
                    haveUnbonus = true;
                }
            }

            // When every target is already paid, the zone server is not asked.
            if (!haveUnbonus)
            {
                return;
            }

            // Not awaited, so the close or stage switch goes on before the zone reply arrives.
            _ = DoShareBonusAsync(role, camp, stage, bonusedNo);
        }

        private async ETVoid DoShareBonusAsync(Role role, int camp, int stage, List<int> bonusedNo)
        {
            // Asks for the camp totals of the stage the player joined, not the current stage.
            DData resp = await Api.Zone.SendZone(StartTime, (ushort)ZoneMsgType.C2Z_QueryAnniversaryGameCamp, new DData("id", ID, "stage", stage));
            if (!ErrType.IsSuccess(resp))
            {
                return;
            }

            // The theme is fetched again after the await; if the role no longer has it, nothing is
            // paid.
            var theme = role.GetTheme<AnniversaryGame>(ID);
            if (theme == null)
            {
                return;
            }

            // A missing camp key reads as 0, so no target counts as reached.
            long totalScore = resp.QueryLong($"camp{camp}", 0);
            var config = AnniversaryGameTargetConfigCategory.Instance.GetConfigs(ID);
            if (config == null)
            {
                return;
            }

            List<BonusInfo> infos = new List<BonusInfo>();
            for (int i = 0, len = config.Count; i < len; i++)
            {
                var target = config[i];
                // Every reached target outside the list pays. With targets at 1000, 5000 and
                // 10000, a camp total of 6000 and target 1 already paid, only target 2 pays.
                if (totalScore >= target.Score && !bonusedNo.Contains(target.No))
                {
                    infos.AddRange(target.BonusInfos);
                    // The claimed flag is set only if the player is still in the queried stage.
                    // After a newer join the reward is still sent, but the flag is left untouched.
                    if (theme.JoinStage == stage)
                    {
                        theme.SetBonused(target.No);
                    }
                }
            }

            if (infos.Count > 0)
            {
                // One SendBonus call covers all targets reached.
                SendBonus(role, theme, infos);
            }
        }

        public override string CheckChallenge(ThemeBoss theme, bool isSweep)
        {
            // Checks run in order: assignment first, then a closed battle, then the per-player
            // checks in ThemeComponentSystem.
            if (IsAssigning)
            {
                return "Theme_AnniversaryGame_Assigning";
            }

            if (!IsBattle)
            {
                // A balance state returns Daily_Boss_NoOpen; any other non-battle state returns
                // Daily_Boss_Finish.
                return IsBalance ? "Daily_Boss_NoOpen" : "Daily_Boss_Finish";
            }

            return ThemeComponentSystem.CheckAnniversaryGameStart(SingleComponent<ThemeComponent>.Instance, theme as AnniversaryGame, isSweep);
        }

        /// <summary>
        /// 提交阵营积分, 累加本轮积分并发放阶段奖励, 返回结果
        /// </summary>
        public async ETTask<DData> DoChallengeAsync(Role role, AnniversaryGame theme, long damage, int step, long seed, DData resultDb)
        {
            int score = ThemeExtension.GetAnniversaryGameScore(damage);
            // The zone submit comes first. On failure its response is returned and no local value
            // changes.
            var resp = await SubmitCampScoreAsync(theme.Camp, score);
            if (!ErrType.IsSuccess(resp))
            {
                return resp;
            }

            // A zero score leaves RoundScore unchanged, but the attempt still counts in BattleUse.
            if (score > 0)
            {
                theme.RoundScore += score;
            }
            theme.BattleUse++;
            // ProgValue mirrors the round total.
            theme.ProgValue = theme.RoundScore;

            // BossDamage keeps the best single damage, and sweeps score from it.
            if (theme.BossDamage < damage)
            {
                theme.BossDamage = damage;
            }
            await InsertCampRankAsync(role, theme);
            GiveStepReward(role, theme, step);

            var data = new DData("bonus", role.ExportBonus());
            data.SetLong("seed", seed);
            data.Set("resultDb", resultDb);
            data.SetInt("score", score);
            // Camp totals from the zone reply are passed back with the result.
            CopyCampScores(resp, data);
            return data;
        }

        /// <summary>
        /// 扫荡按上次伤害累加本轮积分和阵营积分
        /// </summary>
        public async ETTask<DData> DoSweepAsync(Role role, AnniversaryGame theme)
        {
            // A sweep scores the stored best damage and pays rewards up to the stored BossStep
            // instead of a new fight.
            int score = ThemeExtension.GetAnniversaryGameScore(theme.BossDamage);
            var resp = await SubmitCampScoreAsync(theme.Camp, score);
            if (!ErrType.IsSuccess(resp))
            {
                return resp;
            }

            if (score > 0)
            {
                theme.RoundScore += score;
            }
            theme.BattleUse++;
            theme.ProgValue = theme.RoundScore;

            await InsertCampRankAsync(role, theme);
            GiveStepReward(role, theme, theme.BossStep);
            // The camp totals are copied onto the success response.
            DData response = ResponseUtil.Success;
            CopyCampScores(resp, response);
            return response;
        }

        /// <summary>
        /// Copies each key from camp1 to camp4 that the source holds. A null on either side does
        /// nothing.
        /// </summary>
        private static void CopyCampScores(DData from, DData to)
        {
            if (from == null || to == null)
            {
                return;
            }

            for (int i = 1; i <= 4; i++)
            {
                string key = $"camp{i}";
                if (from.ContainsKey(key))
                {
                    to.SetLong(key, from.QueryLong(key, 0));
                }
            }
        }

        private void GiveStepReward(Role role, AnniversaryGame theme, int step)
        {
            // BossStep only ever rises, so it holds the highest step reached.
            if (theme.BossStep < step)
            {
                theme.BossStep = step;
            }

            //给本期每一阶的奖励
            for (int i = 1; i <= step; i++)
            {
                // Every step from 1 to step pays again, so reaching step 3 gives rows 1, 2 and 3.
                // The first missing row ends the walk.
                var config = ThemeBossConfigCategory.Instance.GetConfig(ID, i);
                if (config == null)
                {
                    break;
                }

                var reward = config.Reward;
                // Reward is a flat list of id and amount pairs; [1001, 5, 2002, 3] gives two
                // bonuses, and an odd trailing entry is ignored.
                for (int j = 0; j + 1 < reward.Length; j += 2)
                {
                    role.GiveBonus(reward[j], reward[j + 1], "活动Boss");
                }
            }
        }

        private async ETTask<DData> SubmitCampScoreAsync(int camp, int score)
        {
            // No camp or no score sends nothing and reports success, so the caller still updates
            // local state.
            if (camp <= 0 || score <= 0)
            {
                return ResponseUtil.Success;
            }

            // Uses the current Stage, unlike the share query, which uses the join stage.
            var resp = await Api.Zone.SendZone(StartTime, (ushort)ZoneMsgType.C2Z_SubmitAnniversaryGameCamp, new DData("id", ID, "stage", Stage, "camp", camp, "score", score));
            return resp;
        }

        private async ETTask InsertCampRankAsync(Role role, AnniversaryGame theme)
        {
            // Without a camp, or while CheckRule fails, no rank entry is made.
            if (theme.Camp <= 0 || !CheckRule())
            {
                return;
            }

            //组号: 活动ID * 10 + 阵营
            int group = theme.ID * 10 + theme.Camp;
            // Activity 52 with camp 3 gives group 523. The round score is ranked, not the best
            // damage.
            await Api.Rank.TryInsertAsync(role, RankType, group, theme.RoundScore, RankDate);
        }

        protected override void DoBalance(long date)
        {
            // Unlike the cake handler, this override does not run the base balance; only the first
            // server of the zone acts.
            if (!Support || !IsZoneFirst(date))
            {
                return;
            }

            //本战区第一个结算的服通知战区服结算
            int time = DateMgr.Game.Now;
            DData req = new DData("id", ID, "rankType", RankType, "date", date, "time", time, "stage", Stage);
            // Sends the rank type and current stage along with the date and time.
            Api.Zone.PostZone(GetRankStartTime(date), (ushort)ZoneMsgType.C2Z_AnniversaryGameMsg, req);
        }

        /// <summary>
        /// 阵营结算: 发放个人排名奖励和阵营排名奖励
        /// </summary>
        public void DoCampSettlement(IEnumerable<RankRecord> list, int campRank, long time)
        {
            var rankConfigs = Config.GetCategory2<RankBonusConfigCategory>();
            var campConfigs = Config.GetCategory3<RankBonusConfigCategory>();
            // The camp reward row is looked up once, since every record shares the camp rank.
            RankBonusConfig campConfig = campConfigs?.GetRankBonus(ID, campRank);
            foreach (var record in list)
            {
                // A player can receive two mails, one for personal rank and one for camp rank.
                // Each is skipped when its row is missing.
                RankBonusConfig rankConfig = rankConfigs?.GetRankBonus(ID, record.Rank);
                if (rankConfig != null)
                {
                    Mail.Personal
                        .Create("Mail_AnniversaryGameSRankTitle", Mail.Localize("Mail_AnniversaryGameSContent", record.Rank), null)
                        .SetAttach(rankConfig.GetBonusList(), Name)
                        .SetSendTime(time)
                        .Post(record.Guid);
                }

                if (campConfig != null)
                {
                    Mail.Personal
                        .Create("Mail_AnniversaryGameCRankTitle", Mail.Localize("Mail_AnniversaryGameCContent", campRank), null)
                        .SetAttach(campConfig.GetBonusList(), Name)
                        .SetSendTime(time)
                        .Post(record.Guid);
                }
            }
        }

        /// <summary>
        /// 重写: 按阵营分组查询排行
        /// </summary>
        protected override async ETTask LogTARank(int count)
        {
            // Queries each camp's sub-ranking, camps 1 to 4, for the top count records at the rank
            // date.
            long date = GetRankDate(RankDate);
            for (int i = 1; i <= 4; i++)
            {
                var records = await Api.Rank.QueryMembersAsync(RankType, ThemeExtension.GetAnniversaryGameRankSubType(ID, i), 1, count, date);
            }
        }
    }
}
