/*
 * Settles a diamond monthly card on each step: it counts the days since the card's StartDay that
 * have not yet been paid, posts one back-dated mail with a fixed attachment and a log entry per
 * day, and clears the card once its last day has passed. ReceiveCount is the state the two private
 * methods share. GetCompensateDays subtracts it from the elapsed whole days, and BalanceMonthCard
 * adds the paid count back to it. OnStep then stamps the activity's balance time with today's
 * start.
 */
using ETModel;

namespace ETHotfix
{
    public class Activity_DiamondMonthlyCard : AActivityHandler
    {
        protected string Mail_DiamondMonthlyCardTitle = Mail.Localize("Mail_DiamondMonthlyCardTitle");
        protected string Mail_DiamondMonthlyCardContent = Mail.Localize("Mail_DiamondMonthlyCardContent");

        protected override void OnStep(Role role, Activity activity)
        {
            BalanceMonthCard(role, activity);
            // The balance time is stamped even when settlement returns early, for example when the
            // card is not activated.
            activity.BalanceTime = DateMgr.Game.GetDayStartTime();
        }

        protected override void DoExtraBonus(Role role, Activity activity, BonusInfos bonusInfo)
        {
            // BuildExtraBonus here returns its input unchanged, which is null by default, so a
            // null bonus stops before the base call.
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
            ActivityDiamondMonthlyCard card = activity as ActivityDiamondMonthlyCard;
            if (card == null || !card.IsOpening(true) || !card.IsActivation)
            {
                return;
            }

            int currDayStart = DateMgr.Game.GetDayStartTime();
            // If the last day is today or earlier, counting stops at that day. Otherwise one extra
            // day is added, and the Min with today's start below caps the count at today. Example:
            // if the last day is tomorrow's start, the deadline is tomorrow plus one day, and Min
            // picks today's start.
            long deadline = card.TheLastDay <= currDayStart ? card.TheLastDay : card.TheLastDay + DateTimeExtend.SecondsPerDay;
            int count = GetCompensateDays(card, System.Math.Min(deadline, currDayStart));
            if (count > 0)
            {
                // The paid days are recorded before the mails go out, so the next step subtracts
                // them and does not pay them again.
                card.ReceiveCount += count;

                while (count > 0)
                {
                    count--;
                    // Mails are dated one day apart and end on today: with count 3, they are sent
                    // at today minus 2 days, today minus 1 day, then today.
                    int sendTime = currDayStart - count * DateTimeExtend.SecondsPerDay;
                    MailComponentSystem.Post(
                        Mail.Personal.Create(Mail_DiamondMonthlyCardTitle, Mail_DiamondMonthlyCardContent)
                        .SetAttach(BonusInfo.Build(1002, 120), Name)
                        .SetSendTime(sendTime), role.Guid);
                    LogToDB(role, activity, 0, false, false);
                }
            }

            // After the last day has passed, every card field is reset, so later steps return at
            // the activation check.
            if (DateMgr.Game.GetDayStartTime() > card.TheLastDay)
            {
                card.IsActivation = false;
                card.TheLastDay = 0L;
                card.IsReceive = false;
                card.RechargeAmount = 0L;
                card.StartDay = 0L;
                card.ReceiveCount = 0;
            }
        }

        private int GetCompensateDays(ActivityDiamondMonthlyCard card, long currTime)
        {
            long lastTime = card.StartDay;
            // Example: StartDay at day 0, currTime at the start of day 5, ReceiveCount 3 gives 5 −
            // 3 = 2 days to pay. The result can be negative; the caller acts only on a positive
            // count. It is capped at 30.
            long delta = currTime - lastTime;
            if (delta <= 0)
            {
                return 0;
            }

            int days = (int)(delta / DateTimeExtend.SecondsPerDay);
            days -= card.ReceiveCount;

            return System.Math.Min(days, 30);
        }
    }
}
