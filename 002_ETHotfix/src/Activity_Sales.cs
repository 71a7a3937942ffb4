/*
 * On each step, resets the sales activity to today's start once its positive balance time is at or
 * before that start; a balance time of zero or less is never reset.
 */
namespace ETHotfix
{
    public class Activity_Sales: Activity_Common
    {
        protected override void OnStep(ETModel.Role role, ETModel.Activity activity)
        {
            CheckReset(role, activity);
        }

        void CheckReset(ETModel.Role role, ETModel.Activity activity)
        {
            long balance = activity.BalanceTime;

            if (balance > 0)
            {
                int dayStart = ETModel.DateMgr.Game.GetDayStartTime();

                if (balance <= dayStart)
                {
                    activity.Reset(dayStart);
                }
            }
        }
    }
}
