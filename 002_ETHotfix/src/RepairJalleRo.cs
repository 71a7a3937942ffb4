/*
 * Runs this key space's one-time repairs for a Role: a charge-activity rebate defined here, then
 * shared repairs from RepairRenmeDor and RepairDorneTra. Each repair is gated by
 * SerProfile.TrySetFixed with the key passed in, so it goes on only when that call returns true.
 */
using System;
using System.IO;
using ETModel;
using ETHotfix;
using Supper.Core;

namespace ETHotfix
{
    /// <summary>
    /// Repair list for a separate key space; keys 2 to 6 here map to shared repairs that use keys
    /// 38 to 42 in RepairDorneTra.
    /// </summary>
    public static class RepairJalleRo
    {
        public const int KeyExample = 0; //表明是一个已修复的key
        public const int TotalCharge = 1;
        public const int RepairCollectionAndCastleSkillKey = 2;
        public const int RepairDrawScoreReward = 3;
        public const int RepairAnniversaryGameTargetClaim = 4;
        public const int RepairJobTrialBoxKey = 5;
        public const int RepairActivityExceptionCompensationKey = 6;
        /// <summary>
        /// 执行所有本人该做的修复
        /// </summary>
        /// <param name="self"></param>
        public static void Execute(Role self)
        {
            //这里执行为自己发生的更新：     这是给每个人发送自己之前的数据最后
            RepairTotalCharge(self, TotalCharge);
            RepairRenmeDor.RepairCollectionAndCastleSkill(self, RepairCollectionAndCastleSkillKey);
            RepairDorneTra.RepairDrawScoreRewardMail(self, RepairDrawScoreReward);
            RepairDorneTra.RepairAnniversaryGameTargetClaimStatus(self, RepairAnniversaryGameTargetClaim);
            RepairDorneTra.RepairJobTrialBox(self, RepairJobTrialBoxKey, "英魂大陆奖励补发", "根据历史英魂大陆层级箱子奖励补发，您未领取的奖励已经打包发送，请及时查收！");
            RepairDorneTra.RepairActivityExceptionCompensation(self, RepairActivityExceptionCompensationKey);
        }

        public static void RepairExample(Role self, int key)
        {
            // A repair with no body: it only passes the key to TrySetFixed.
            self.SerProfile.TrySetFixed(key);
        }


        /// <summary>
        /// 超级单日充值
        /// </summary>
        /// <param name="self"></param>
        /// <param name="key"></param>
        public static void RepairTotalCharge(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }

            // Only a present, unexpired activity is checked.
            var act = self.GetActivity<ActivityYMCharge>((int)EActivityType.超级单日充值);
            //有当前活动，而且没有过期
            if (act is not null
                && !act.IsExpired())
            {
                // The rebate base is real charge minus the activity's ProgValue; zero or a
                // negative result means nothing is owed.
                long trueadd = self.Charge.RealCharged - act.ProgValue;
                if (trueadd <= 0)
                {
                    return;
                }
                //金额
                ActivityConfig conf = null;
                var confs = ActivityExtension.GetConfigs(act);
                // The last tier reached is picked by stopping at the first Cond above trueadd,
                // which requires the configs to be in ascending Cond order. Example: Conds 100,
                // 300, 500 with trueadd 350 pick the 300 tier.
                foreach (var kv in confs)
                {
                    var item = kv.Value;
                    if (trueadd < item.Cond)
                    {
                        break;
                    }
                    else
                    {
                        conf = item;
                    }
                }
                // Below the first tier no mail is sent. Otherwise the mail carries that tier's
                // bonuses, with the activity config's Name as their source.
                if (conf is not null)
                {
                    //为自己赠送奖励
                    MailComponentSystem.Post(Mail.Personal.Create(
                        "单日累冲返利",
                        $"这是您本次的累冲返利")
                        .SetAttach(conf.GetBonusInfos(), act.GetConfig().Name), self.Guid);
                }
            }

            
        }
    }
}
