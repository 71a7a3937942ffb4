/*
 * Handles a daily-charge activity that subscribes to the charge-recorded event while live and
 * unsubscribes on dispose. Its mail routine walks each task group in config order and stops a
 * group at the first unfinished task. It mails each finished task not yet paid, tracking daily
 * tiers and cumulative tiers with separate claim flags.
 */
using System;
using ETModel;

namespace ETHotfix
{
    // YM每日充值活动，目前共9档，每档之前都不可以跳过
    public class Activity_YMDailyCharge : AActivityHandler
    {
        protected override void OnInitialized()
        {
            ETModel.Game.EventSystem.Register<Role, int>(EventIdType.RecordCharged, RealRoleRecordCharged);
        }

        protected override void OnDispose()
        {
            // The cast gives the method group the same Action<Role, int> type used at
            // registration, so the matching handler is removed.
            ETModel.Game.EventSystem.UnRegister(EventIdType.RecordCharged, (Action<Role, int>)RealRoleRecordCharged);
        }

        public override void OnDaily(ETModel.Activity activity)
        {

        }

        void RealRoleRecordCharged(Role role, int amount)
        {
            var act = role.GetActivity(ID);
        }

        protected override void DoExpiredTaskBonus(Role role, ETModel.Activity activity, bool expired = true)
        {
        }
   
        void SendMailBonus(Role role, ETModel.Activity activity)
        {
            // 统一发邮件
            var tasks = activity.GetGroupTasks();
            foreach(var kv in tasks)
            {
                var taskLst = kv.Value;
                foreach(var conf in taskLst)
                {
                    if(!activity.IsTaskFinish(conf.Id))
                    {
                        // Breaking rather than continuing means no later task in the same group is
                        // paid, even if it is finished.
                        break;
                    }

                    string content = string.Empty;
                    // Groups above 1 are checked and marked with the VIP-claim flag, and others
                    // with the normal claim flag, so each task is mailed at most once per flag.
                    if(conf.Group > 1)
                    {
                        if(activity.IsTaskVipBonused(conf.Id))
                        {
                            continue;
                        }

                        // 累计
                        content = ChargeConfig.GetYMTotalMailContent(conf.Cond);
      
                        activity.SetTaskVipBonused(conf.Id, true);
                    }
                    else
                    {
                        if(activity.IsTaskBonused(conf.Id))
                        {
                            continue;
                        }

                        // 每日
                        content = ChargeConfig.GetYMDailyMailContent(conf.Cond);
          
                        activity.SetTaskBonused(conf.Id, true);
                    }
           
                    MailComponentSystem.Post(
                        ETModel.Mail.Personal.Create(this.MailTitle, content)
                            .SetAttach(conf.GetBonusInfos(), Name, false)
                        , role.Guid);
                }
            }
        }
    }
}
