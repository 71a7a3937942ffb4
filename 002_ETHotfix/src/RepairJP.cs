/*
 * Runs this profile's repairs: a one-time reset of the daily challenge dungeon state, and
 * RepairHive's zone cup shop refresh under this class's own key.
 */
namespace ETHotfix
{
    public static class RepairJP
    {
        public const int KeyExample = 0;
        public const int KeyChallengeDungeonReset = 1;
        public const int RefreshZoneCupShop20261009 = 2;
        public static void Execute(Role self)
        {
            RepairChallengeDungeonReset(self, KeyChallengeDungeonReset);
            RepairHive.RepairRefreshZoneCupShop(self, RefreshZoneCupShop20261009);
        }
        public static void RepairExample(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
        }
        public static void RepairChallengeDungeonReset(Role self, int key)
        {
            if (!self.SerProfile.TrySetFixed(key))
            {
                return;
            }
            // Only the daily state of ChallengeDungeonInfo is reset here; any other dungeon data
            // is left as is.
            self.ChallengeDungeonInfo.ResetDailyState();
        }
    }
}
