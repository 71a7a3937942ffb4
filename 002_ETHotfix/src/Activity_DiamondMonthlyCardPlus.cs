/*
 * Settles the plus variant of the diamond monthly card on each step; apart from its own mail texts
 * and a larger attachment amount, it follows the same logic as the regular card. BalanceMonthCard
 * asks GetCompensateDays how many whole days since StartDay are still unpaid, adds that number to
 * ReceiveCount, and mails one back-dated reward per day. Once today's start is past TheLastDay,
 * every card field is cleared. OnStep then records today's start as the balance time.
 */
using ETModel;

namespace ETHotfix
{
    public class Activity_DiamondMonthlyCardPlus : AActivityHandler
    {
        protected string Mail_DiamondMonthlyCardPlusTitle = Mail.Localize("Mail_DiamondMonthlyCardPlusTitle");
        protected string Mail_DiamondMonthlyCardPlusContent = Mail.Localize("Mail_DiamondMonthlyCardPlusContent");

        protected override void OnStep(Role role, Activity activity)
        {
            BalanceMonthCard(role, activity);
            // This runs after settlement, even when settlement returned early because the card is
            // missing, closed or not activated.
            activity.BalanceTime = DateMgr.Game.GetDayStartTime();
        }

        protected override void DoExtraBonus(Role role, Activity activity, BonusInfos bonusInfo)
        {
            // BuildExtraBonus passes its argument through unchanged, so without a given bonus
            // nothing reaches the base handler.
            if (bonusInfo == null)
            {
                return;
            }

            base.DoExtraBonus(role, activity, bonusInfo);
        }

        protected override BonusInfos BuildExtraBonus(Role role, Activity activity, ActivityConfig config, BonusInfos bonus = null,
            bool msg = false)
        {
            return bonus;
        }

        private void BalanceMonthCard(Role role, Activity activity)
        {
            ActivityDiamondMonthlyCardPlus plus = activity as ActivityDiamondMonthlyCardPlus;
            if (plus == null || !plus.IsOpening(true) || !plus.IsActivation)
            {
                return;
            }

            int currDayStart = DateMgr.Game.GetDayStartTime();
            // If the last day has not yet come, one day is added to it, and the Min with today's
            // start then caps counting at today. If it has come, counting stops at the last day.
            long deadline = plus.TheLastDay <= currDayStart ? plus.TheLastDay : plus.TheLastDay + DateTimeExtend.SecondsPerDay;
            int count = GetCompensateDays(plus, System.Math.Min(deadline, currDayStart));
            if (count > 0)
            {
                // The count is increased before mailing, so a later step does not pay the same
                // days twice.
                plus.ReceiveCount += count;

                while (count > 0)
                {
                    count--;
                    // With count 2, the loop sends mails dated yesterday's start and then today's
                    // start.
                    int sendTime = currDayStart - count * DateTimeExtend.SecondsPerDay;
                    MailComponentSystem.Post(
                        Mail.Personal.Create(Mail_DiamondMonthlyCardPlusTitle, Mail_DiamondMonthlyCardPlusContent)
                        .SetAttach(BonusInfo.Build(1002, 200), Name)
                        .SetSendTime(sendTime), role.Guid);
                    LogToDB(role, activity, 0, false, false);
                }
            }

            // Past the last day, all fields are zeroed, so later steps exit at the IsActivation
            // check.
            if (DateMgr.Game.GetDayStartTime() > plus.TheLastDay)
            {
                plus.IsActivation = false;
                plus.TheLastDay = 0L;
                plus.IsReceive = false;
                plus.RechargeAmount = 0L;
                plus.StartDay = 0L;
                plus.ReceiveCount = 0;
            }
        }

        private int GetCompensateDays(ActivityDiamondMonthlyCardPlus plus, long currTime)
        {
            long lastTime = plus.StartDay;
            long delta = currTime - lastTime;
            if (delta <= 0)
            {
                return 0;
            }

            // Whole days from StartDay to currTime, less the days already paid, capped at 30.
            // Example: StartDay plus 10 days, with ReceiveCount 8, gives 2. A negative result
            // means nothing is mailed.
            int days = (int)(delta / DateTimeExtend.SecondsPerDay);
            days -= plus.ReceiveCount;

            return System.Math.Min(days, 30);
        }
    }
}
