/*
 * Pays month and season card holders by mail for each game day since the activity was last
 * balanced. For each card, a step works out the days owed, capped at 30 and stopped at the card's
 * deadline. It builds the card's bonus list plus a profit-scaled diamond bonus and posts one
 * back-dated mail per day. It then moves the balance time to today's start, and clears certain
 * head and chat frames when the role lacks either card.
 */
using ETModel;
using System;

namespace ETHotfix
{
    public class Activity_VipCard : AActivityHandler
    {
        /// <summary>
        /// Titles and bodies are localized once per handler instance, when the fields are
        /// initialized.
        /// </summary>
        protected string Mail_MCardTitle = Mail.Localize("Mail_MCardTitle");
        protected string Mail_SCardTitle = Mail.Localize("Mail_SCardTitle");
        protected string Mail_PCardTitle = Mail.Localize("Mail_PCardTitle");

        protected string Mail_MCardContent = Mail.Localize("Mail_MCardContent");
        protected string Mail_SCardContent = Mail.Localize("Mail_SCardContent");
        protected string Mail_PCardContent = Mail.Localize("Mail_PCardContent");

        protected override void OnStep(Role role, ETModel.Activity activity)
        {
            BalanceMonthCard(role, activity); // 月卡满30天，后续的补偿最大也只能是30天
            BalanceSeasonCard(role, activity);

            // This must come after both balance calls. They measure owed days from the old balance
            // time; updating it first would make every gap zero or less and send nothing.
            activity.BalanceTime = DateMgr.Game.GetDayStartTime();

            // 这儿模仿原来的，还有一个特殊的判断
            if (!role.IsInMonthCard() || !role.IsInSeasonCard())
            {
                // 上一个月卡或季卡
                if (role.Figure.Frame == 36048)
                {
                    role.Figure.Frame = 36001;
                }
                PlayerProfile.HeadFrameFlags.Set(role.Profile, 47, false);

                if (role.Profile.ChatFrame == 37006)
                {
                    role.Profile.ChatFrame = 37001;
                }
                PlayerProfile.ChatFrameFlags.Set(role.Profile, 5, false);
            }
        }

        protected override void DoExtraBonus(Role role, ETModel.Activity activity, BonusInfos bonusInfo)
        {
            // 这个礼包的奖励由7部分组成，第一个是钻石，是优先给的，不可领取的情况下也要给的
            if (null == bonusInfo)
                return;

            base.DoExtraBonus(role, activity, bonusInfo);    
        }

        protected override BonusInfos BuildExtraBonus(Role role, ETModel.Activity activity, ActivityConfig config, BonusInfos bonus = null, bool msg = false)
        {
            var bInfo = config.GetFirstBonus();
            int diamond = 0;
            // Only config Ids 1 and 2 get diamonds, each scaled through role.GetProfit with its
            // own key. Any other Id leaves diamond at 0 and returns bonus unchanged, which may be
            // null.
            switch (config.Id)
            {
                case 1:
                    diamond = role.GetProfit(bInfo.Amount, "MonthCardDiamond");
                    break;
                case 2:
                    diamond = role.GetProfit(bInfo.Amount, "SeasonCardDiamond");
                    break;
            }

            if (diamond > 0)
            {
                if (null == bonus)
                {
                    bonus = BonusInfos.Create();
                }
                // Diamonds of class 1002 are the same pair AssertDiamond expects.
                bonus.Add(ItemType.Diamonds, diamond, 1002);
            }

            return bonus;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void AssertDiamond(BonusInfo info)
        {
            if (info.Type != ItemType.Diamonds || info.ClassId != 1002)
            {
                Log.Error("ActivityVipCard奖励配置异常，第一个奖励必须配置为钻石！！！");
            }
        }

        void BalanceMonthCard(Role role, ETModel.Activity activity)
        {
            if (role.Charge.MonthCardDeadLine > 0)
            {
                int dayStart = DateMgr.Game.GetDayStartTime();
                // 之前检查是否有月卡在身，现在采用逐日补偿方式
                int days = GetCompensateDays(activity, 1, Math.Min(role.Charge.MonthCardDeadLine, dayStart));
                if (days > 0)
                {
                    var config = activity.GetConfig(1);
                    var bonus = BonusInfos.Create();
                    var lst = config.GetBonusInfos();
                    foreach (var info in lst)
                    {
                        bonus.Add(info);
                    }

                    // The return value can be ignored because bonus is non-null here, so diamonds
                    // are added to it in place.
                    BuildExtraBonus(role, activity, config, bonus);

                    // 之前是每次上线都检查，现在是只有冲销过后才加
                    if (null != bonus)
                    {
                        // Example: with dayStart D and days 3, mails are dated D-2*DateMgr.DayS,
                        // D-DateMgr.DayS and D, oldest first, and each is logged separately.
                        while (days > 0)
                        {
                            --days;
                            int sendtime = dayStart - days * DateMgr.DayS;
                            MailComponentSystem.Post(
                                Mail.Personal.Create(Mail_MCardTitle, Mail_MCardContent)
                                    .SetAttach(bonus.Export(), Name, false)
                                    .SetSendTime(sendtime), role.Guid);

                            LogToDB(role, activity, 1, true, false);
                        }
                    }
                }
            }
        }

        void BalanceSeasonCard(Role role, ETModel.Activity activity)
        {
            if (role.Charge.SeasonCardDeadLine > 0)
            {
                int dayStart = DateMgr.Game.GetDayStartTime();
                // Same flow as the month card, using config 2 and the season deadline and mail
                // texts.
                int days = GetCompensateDays(activity, 2, Math.Min(role.Charge.SeasonCardDeadLine, dayStart));
                if (days > 0)
                {
                    var config = activity.GetConfig(2);
                    var bonus = BonusInfos.Create();
                    var lst = config.GetBonusInfos();
                    foreach (var info in lst)
                    {
                        bonus.Add(info);
                    }

                    BuildExtraBonus(role, activity, config, bonus);

                    if (null != bonus)
                    {
                        while (days > 0)
                        {
                            --days;
                            int sendtime = dayStart - days * DateMgr.DayS;
                            MailComponentSystem.Post(
                                Mail.Personal.Create(Mail_SCardTitle, Mail_SCardContent)
                                    .SetAttach(bonus.Export(), Name, false)
                                    .SetSendTime(sendtime), role.Guid);

                            LogToDB(role, activity, 2, true, false);
                        }
                    }
                }
            }
        }
        // 再说明一下，用天补偿的机制。如果通过上次补偿时间和卡的持有上限时间来计算要一个一个时间判断很麻烦
        // 可以直接加卡的天数来判断，还不用做跨年月的判断
        int GetCompensateDays(ETModel.Activity activity, int type, long currTime)
        {
            // Counts whole DateMgr.DayS periods between the last balance time and currTime,
            // subtracts one if this card type is already marked claimed, and caps the result at
            // 30. Example: a gap of 3 periods gives 3, or 2 if claimed. A gap under one period
            // gives 0, or -1 if claimed, which callers treat as nothing owed.
            long days = currTime - activity.BalanceTime;
            if (days <= 0)
                return 0;

            days = days / DateMgr.DayS;
            if (activity.IsBonused(type))
            {
                --days;
            }

            return (int)Math.Min(days, 30);
        }
    }
}
