/*
 * Daily-charge activity with its daily hook overridden to do nothing.
 */
using ETModel;

namespace ETHotfix
{
    public class Activity_RemnantDaily : Activity_DailyCharge
    {
        public override void OnDaily(Activity activity)
        {
        }

        public Activity_RemnantDaily()
        {
        }
    }
}
