/*
 * Maps activity ids to charge counters on GameChargeProfile. Id 6 uses the PassFight field
 * directly, and ids 20, 19, 45 and 44 go to fund accessors indexed by no. Both methods use the
 * same mapping, so an activity added to one switch must be added to the other. An unknown id reads
 * as 0, and adding to it is ignored.
 */
using ETModel;

namespace ETHotfix
{
    public static class ServerDomainExtension
    {
        public static int GetActivityCharged(this GameChargeProfile self, int activityId, int no = 0)
        {
            switch (activityId)
            {
                case 6:
                    return self.PassFight;
                case 20:
                    // no selects the entry inside the fund; activity 6 ignores it.
                    return GameChargeProfile.FundChapter.Get(self, no);
                case 19:
                    return GameChargeProfile.FundTower.Get(self, no);
                case 45:
                    return GameChargeProfile.FundTitle.Get(self, no);
                case 44:
                    return GameChargeProfile.FundFishing.Get(self, no);
                default:
                    return 0;
            }
        }
        public static void AddActivityCharged(this GameChargeProfile self, int activityId, int no, int times = 1)
        {
            switch (activityId)
            {
                case 6:
                    // times defaults to 1, so a call without it adds exactly one.
                    self.PassFight += times;
                    break;
                case 20:
                    GameChargeProfile.FundChapter.Add(self, no, times);
                    break;
                case 19:
                    GameChargeProfile.FundTower.Add(self, no, times);
                    break;
                case 45:
                    GameChargeProfile.FundTitle.Add(self, no, times);
                    break;
                case 44:
                    GameChargeProfile.FundFishing.Add(self, no, times);
                    break;
                default:
                    break;
            }
        }
    }
}
