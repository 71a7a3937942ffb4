/*
 * Handles a push that mails a role the server-wide boss rewards from index ServerRewardId onward.
 * It reads and zeroes that index, then looks up a target reward config from the round derived from
 * p1 and the damage in p3. It collects bonuses from that index to the end of ThemeBossFills and
 * sends them in one personal mail.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class PushDaliyBossPlayerRefresh : IPushHandler
    {
        private static readonly string Mail_DailyBossFillTitle   = Mail.Localize("Mail_DailyBossFillTitle");
        private static readonly string Mail_DailyBossFillContent = Mail.Localize("Mail_DailyBossFillContent");
        
        public override string Name => "PushDaliyBossPlayerRefresh";
        public override async ETTask Run(Role role, DData args)
        {
            var serverRewardId = role.DailyBossInfo.ServerRewardId;
            // Zeroed before any check, so a missing config or an empty bonus list still uses up
            // the index.
            role.DailyBossInfo.ServerRewardId = 0;
            
            var count = CommonConfig.ThemeBossFills.Length;
            if (serverRewardId < count)
            {
                var damage = args.QueryInt("p3");
                var startTime = DailyBossConfig.ToStartTime(args.QueryLong("p1"));
                var siblingId = DailyBossConfig.GetDailyBossId(startTime);
                var conf = DailyBossTargetRewardConfigCategory.Instance.GetConfig(siblingId, damage);
                if (conf == null)
                {
                    Log.Error($"活动Boss配置了错误的全服奖励: {siblingId} | {damage}");
                    return;
                }
                var bonus = new List<BonusInfo>();
                // With four entries and ServerRewardId 1, indices 1, 2 and 3 are collected; null
                // bonuses are skipped.
                for (var i = serverRewardId; i < count; i++)
                {
                    var b = conf.GetBonus(i);
                    if (b != null) bonus.AddRange(b);
                }
                if (bonus.Count > 0)
                    MailComponentSystem.Post(Mail.Personal.Create(Mail_DailyBossFillTitle, Mail_DailyBossFillContent).SetAttach(bonus, "魔物每日奖励"), role.Guid);
            }
            await ETTask.CompletedTask;
        }
    }
}
