/*
 * Rank theme that settles daily instead of once. A timer fires BalanceTime before each local
 * midnight, pages through the ranking and mails rank rewards to roles at the window's last day,
 * then rearms for the next day. Closing a role's theme mails a flag-guarded level reward and the
 * merged bonuses of finished unclaimed tasks. Each step grants outstanding task bonuses and resets
 * ProgLong3.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class Theme_KuroshioJoy : Theme_Rank
    {
        private static string Mail_KuroshioTitle = Mail.Localize("Mail_KuroshioTitle");
        private static string Mail_KuroshioContent = "Mail_KuroshioContent";
        private static string Mail_KuroshioRewardTitle = Mail.Localize("Mail_KuroshioRewardTitle");
        private static string Mail_KuroshioRewardContent = Mail.Localize("Mail_KuroshioRewardContent");

        private static string Mail_KuroshioTaskTitle = Mail.Localize("Mail_KuroshioTaskTitle");
        private static string Mail_KuroshioTaskContent = Mail.Localize("Mail_KuroshioTaskContent");
        protected override int BalanceTime => 3 * 3600;
        public override bool CheckRule() => this.Support;
        /// <summary>
        /// Ignores the requested date and always returns this handler's RankDate.
        /// </summary>
        public override long GetRankDate(long rankDate) => this.RankDate;

        protected override void DoBalance(long date)
        {
            // The ranking pass is started without awaiting it, and the next day's timer is armed
            // right after.
            DoMyRankBonus(date, DateMgr.Game.Now).Coroutine();
            StartTimer();
        }

        protected override void StartTimer()
        {
            DeleteTimer();
            if (!IsOpening())
            {
                return;
            }

            // Seconds to 21:00 local time when BalanceTime is three hours. At 20:00 this gives
            // 3600; at 22:00 it gives -3600, which is pushed to 82800 for the next day.
            int left = DateMgr.Game.GetDayStartTime() + 24 * 3600 - BalanceTime - DateMgr.Game.Now;
            if (left <= 0)
            {
                left += 24 * 3600;
            }
            // Every daily settlement passes the same StartTime as its date.
            var date = this.StartTime;

            m_TimerId = TimerComponent.Instance.Delay(left * 1000, () => Balance(date));
            LogBalanceTime(left);
        }

        protected async ETVoid DoMyRankBonus(long date, long now)
        {
            int times = 0;
            int time = DateMgr.Game.GetLocalDay();

            // OpenDelay seconds are truncated to whole days, and end adds Duration; a delay of
            // 172800 with Duration 7 gives start 2 and end 9.
            int start = this.Config.OpenDelay / 24 / 3600;
            int end = start + Config.Duration;
            while (true)
            {
                // Pages start at rank times*PER_QUERY_COUNT + 1; a null or short page ends the
                // loop, so a full last page leads to one more query.
                var records = await this.QueryRecordsAsync(times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, date);
                if (records != null)
                {
                    DoRankBonus(records, start, end, time);
                }

                if (records == null || records.Length < PER_QUERY_COUNT)
                {
                    break;
                }

                ++times;
            }
        }

        protected void DoRankBonus(RankRecord[] list, int start, int end, int time)
        {
            var now = DateMgr.Game.Now;
            foreach (var theme in list)
            {
                // Each record's Guid both dates the role and addresses its mail. Counting local
                // days since that time, a role is paid only when the count plus one equals end, so
                // end 9 pays roles at day 8.
                var day = time - DateMgr.Game.GetLocalDay(RadixHelper.GetTime(theme.Guid));
                if (day + 1 == end)
                {
                    // Ranks without a bonus config get no mail.
                    var bonusConfig = ThemeKuroshioRankConfigCategory.Instance.GetRankBonus(this.ID, theme.Rank);
                    if (bonusConfig != null)
                    {
                        MailComponentSystem.Post(Mail.Personal
                                .Create(Mail_KuroshioTitle, Mail.Localize(Mail_KuroshioContent, theme.Rank))
                                .SetAttach(bonusConfig.GetBonusList(), "黑潮挑战").SetSendTime(now),
                            theme.Guid);
                    }
                }
            }
        }

        protected override void OnClose(Role role, Theme theme)
        {
            var kuroshioTheme = theme as ThemeKuroshioJoy;
            const int taskIndex = 6;
            var now = DateMgr.Game.Now;
            // Needs positive progress and the daily flag at taskIndex unset. The flag is set
            // before mailing and progress is zeroed after, so a repeated close sends no second
            // level reward.
            if (theme.ProgValue > 0 && !kuroshioTheme.GetKuroshioJoyDailyValue(taskIndex))
            {
                kuroshioTheme.SetKuroshioJoyDailyValue(taskIndex);
                var kuroshioLevel = KuroshioLevelConfigCategory.Instance.GetConfig(theme.ID, theme.ProgValue);
                var bonus = kuroshioLevel.GetBonusInfos();
                MailComponentSystem.Post(
                    Mail.Personal.Create(Mail_KuroshioRewardTitle, Mail_KuroshioRewardContent)
                        .SetAttach(bonus, "黑潮挑战").SetSendTime(now), role.Guid);

                theme.ProgValue = 0;
            }

            // Merges amounts per item class across all qualifying tasks so the role receives one
            // task mail; two tasks each giving 50 of class 3 become one entry of 100.
            Dictionary<int, int> bonuses = new Dictionary<int, int>();
            var tasks = theme.GetTasks();

            if (tasks != null)
            {
                foreach (var task in theme.GetTasks())
                {
                    // Only finished, unclaimed tasks qualify; marking them claimed keeps a later
                    // close or step from paying them again.
                    var canBonus = theme.IsTaskFinish(task.Value.Id) && !theme.IsTaskBonused(task.Value.Id);
                    if (canBonus)
                    {
                        theme.SetTaskBonused(task.Value.Id, true);
                        var taskConfig = theme.GetTaskConfig(task.Value.Id);
                        var bonusList = taskConfig.GetBonusInfos();
                        foreach (var bonusInfo in bonusList)
                        {
                            if (!bonuses.ContainsKey(bonusInfo.ClassId))
                            {
                                bonuses.Add(bonusInfo.ClassId, 0);
                            }

                            bonuses[bonusInfo.ClassId] += bonusInfo.Amount;
                        }
                    }
                }

                // No task mail is sent when nothing qualified.
                if (bonuses.Count > 0)
                {
                    var bonusList = new List<BonusInfo>();
                    foreach (var bonus in bonuses)
                    {
                        bonusList.Add(BonusInfo.Build(bonus.Key, bonus.Value));
                    }

                    MailComponentSystem.Post(
                        Mail.Personal.Create(Mail_KuroshioTaskTitle, Mail_KuroshioTaskContent)
                            .SetAttach(bonusList, "黑潮挑战").SetSendTime(now), role.Guid);
                }
            }
        }

        protected override void OnStep(Role role, Theme theme)
        {
            if (IsServerActivated(theme))
            {
                DoExpireTaskBonus(role, theme);
            }
            // Reset at every step, whether or not the theme is server-activated.
            theme.ProgLong3 = 0;
        }
    }
}
