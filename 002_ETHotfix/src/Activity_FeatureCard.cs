/*
 * Handles feature cards that carry a daily reward mail. DoBuy first defers to the base purchase
 * and, if no error message comes back, calls BonusFeatureCard on the card activity; DoBonus posts
 * a config's reward mail at once. OnStep visits every config of the activity using the same
 * previous balance time. For each card with a daily bonus, BalanceCard mails one back-dated reward
 * per elapsed day, and then the balance time moves to today's start.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class Activity_FeatureCard : AActivityHandler
    {
        public override string DoBonus(Role role, int no)
        {
            Activity activity = role.GetActivity(ID);
            if (activity == null)
            {
                // A role without this activity gets the expired message.
                return Activity.Message.Expired;
            }
            FeatureCardConfig config = FeatureCardConfigCategory.Instance.Get(no);
            if (config != null && config.HasDailyBonus)
            {
                MailComponentSystem.Post(
                    Mail.Personal.Create(config.MailTitle, config.MailContent)
                    .SetAttach(config.GetBonusList(), config.Name),
                    role.Guid);
            }
            // Number 7 also adds a battle count to the role's job trial info, whether or not its
            // config has a daily bonus.
            if (no == 7)
            {
                role.JobTrialInfo.AddVipCardBattleCount();
            }
            return null;
        }

        protected override void OnStep(Role role, Activity activity)
        {
            int currDayStart = DateMgr.Game.GetDayStartTime();
            // The previous balance time is read before it is overwritten at the end, so every
            // config is measured over the same window.
            long lastTime = activity.BalanceTime;

            var dict = activity.GetConfigs();
            foreach (var info in dict.Values)
            {
                BalanceCard(role, activity, info, lastTime, currDayStart);
            }

            activity.BalanceTime = currDayStart;
        }

        public override string DoBuy(Role role, int no)
        {
            // A non-empty string from the base purchase is an error message and is returned
            // unchanged.
            var me = base.DoBuy(role, no);
            if (!string.IsNullOrEmpty(me))
            {
                return me;
            }
            ActivityCard activity = role.GetActivity<ActivityCard>(ID);
            if (activity == null)
            {
                return Activity.Message.Expired;
            }

            activity.BonusFeatureCard(no);

            return null;
        }

        private void BalanceCard(Role role, Activity activity, ActivityConfig config, long lastTime, long currTime)
        {

            FeatureCardConfig featureCard = FeatureCardConfigCategory.Instance.Get(config.No);
            if (featureCard == null || !featureCard.HasDailyBonus) return;
            // The card deadline comes from the role's charge data, minus one day. It only decides
            // whether any days are paid; it does not shorten the count.
            long deadline = role.Charge.GetFeatureCardDeadLine(featureCard.DeadLine) - DateTimeExtend.SecondsPerDay;
            int count = GetCompensateDays(activity, config.No, deadline, lastTime, currTime);
            if (count > 0)
            {
                DData[] bonus = featureCard.GetBonusList();
                while (count > 0)
                {
                    count--;
                    // Mails are dated backward from currTime one day apart, so the last one sent
                    // carries today's start.
                    long sendTime = currTime - count * DateTimeExtend.SecondsPerDay;
                    MailComponentSystem.Post(
                        Mail.Personal.Create(featureCard.MailTitle, featureCard.MailContent)
                        .SetAttach(bonus, featureCard.Name)
                        .SetSendTime(sendTime),
                        role.Guid);
                }
            }
        }

        private int GetCompensateDays(Activity activity, int type, long deadline, long lastTime, long currTime)
        {
            if (deadline <= lastTime)
            {
                return 0;
            }
            // Example: lastTime three days before currTime, with this card number already marked
            // bonused, gives 3 − 1 = 2 mails, capped at 30.
            long delta = currTime - lastTime;

            if (delta <= 0)
            {
                return 0;
            }
            int days = (int)(delta / DateTimeExtend.SecondsPerDay);

            if (activity.IsBonused(type))
            {
                days--;
            }

            return Math.Min(days, 30);
        }
    }
}
