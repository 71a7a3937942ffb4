/*
 * Expired-task activity that adds each charge amount from event 10006 to the role's ProgValue. The
 * handler is registered on init and removed on dispose. The stop hook and the expired-task payout
 * hook are empty, and each step only calls the base step.
 */
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
    public class Activity_RemnantExplore : Activity_ExpiredTask
    {
        public const int PER_QUERY_COUNT = 500; 
        public const string Mail_RemnantExploreTitle = "Mail_RemnantExploreTitle";
        public const string Mail_RemnantExploreContent = "Mail_RemnantExploreContent";

        protected override void OnInitialized()
        {
            Game.EventSystem.Register<Role, int>(10006, OnRecordCharged);
        }

        protected override void OnDispose()
        {
            Game.EventSystem.UnRegister(10006, (System.Action<Role, int>)OnRecordCharged);
        }
        private void OnRecordCharged(Role role, int amount)
        {
            Activity activity = role.GetActivity(ID);
            if (activity == null) return;


            // Progress is cumulative: every charge adds its full amount to the stored value.
            activity.ProgValue += amount;
        }

        protected override void OnStep(TimeScheduler scheduler)
        {
            base.OnStep(scheduler);
        }

        protected override void OnStop(TimeScheduler scheduler)
        {
        }
        protected override void DoExpiredTaskBonus(Role role, Activity activity, bool expired = true) { }

        private void DoRankBonus(RankRecord data, long bonusTime, int topLimit) { }
    }
}
