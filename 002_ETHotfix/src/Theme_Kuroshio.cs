/*
 * Rank theme that settles its ranking three hours before the end. On each role's close it mails
 * two rewards: a level reward from the role's progress, guarded by a daily flag, and the summed
 * bonuses of all finished unclaimed tasks. Steps grant outstanding task bonuses for
 * server-activated themes and reset ProgLong3.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class Theme_Kuroshio : Theme_Rank
    {
        /// <summary>
        /// Built once on initialization with the theme name and reused for every rank mail.
        /// </summary>
        protected string RankMailTitle;
        /// <summary>
        /// Localized once in the static initializer rather than per mail.
        /// </summary>
        private static string Mail_KuroshioRewardTitleEx = Mail.Localize("Mail_KuroshioRewardTitleEx");
        private static string Mail_KuroshioRewardContentEx = Mail.Localize("Mail_KuroshioRewardContentEx");

        private static string Mail_KuroshioTaskTitleEx = Mail.Localize("Mail_KuroshioTaskTitleEx");
        private static string Mail_KuroshioTaskContentEx = Mail.Localize("Mail_KuroshioTaskContentEx");

        /// <summary>
        /// Three hours in seconds, which moves the base settlement timer that far before EndTime.
        /// </summary>
        protected override int BalanceTime => 3 * 3600;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            RankMailTitle = Mail.Localize("Mail_BalanceTitle", Name);
        }

        protected override string GetRankMailTitle() => RankMailTitle;

        protected override string GetRankMailContent(RankRecord record) =>
            Mail.Localize("Mail_BalanceContent", Name, record.Rank);

        protected override void OnClose(Role role, Theme theme)
        {
            var kuroshioTheme = theme as ThemeKuroshio;
            const int taskIndex = 13;
            var now = DateMgr.Game.Now;
            // Needs positive progress and the daily flag at taskIndex unset. The flag is set first
            // and progress is zeroed after mailing, so a second close does not send this reward
            // again.
            if (theme.ProgValue > 0 && !kuroshioTheme.GetKuroshioDailyValue(taskIndex))
            {
                kuroshioTheme.SetKuroshioDailyValue(taskIndex);
                // The level reward is chosen from the theme id and the progress value.
                var kuroshioLevel = KuroshioLevelConfigCategory.Instance.GetConfig(theme.ID, theme.ProgValue);
                var bonus = kuroshioLevel.GetBonusInfos();
                MailComponentSystem.Post(
                    Mail.Personal.Create(Mail_KuroshioRewardTitleEx, Mail_KuroshioRewardContentEx)
                        .SetAttach(bonus, "黑潮挑战").SetSendTime(now), role.Guid);

                theme.ProgValue = 0;
            }

            // Amounts are merged per item class across tasks so the role gets one mail; two tasks
            // each giving 100 of class 7 become one entry of 200.
            Dictionary<int, int> bonuses = new Dictionary<int, int>();
            var tasks = theme.GetTasks();

            if (tasks != null)
            {
                foreach (var task in theme.GetTasks())
                {
                    // Only finished, unclaimed tasks qualify, and marking them claimed stops a
                    // later close or step from paying them again.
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
                        Mail.Personal.Create(Mail_KuroshioTaskTitleEx, Mail_KuroshioTaskContentEx)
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
