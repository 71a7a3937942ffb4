using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDailyBossComponentSystem
    {
        /// <summary>
        /// 切换服务器时间: a backward shift takes the boss cycle of the new time as the version (as the
        /// game server's DailyBossComponent does).
        /// </summary>
        public static void OnShiftTime(this ZoneDailyBossComponent self, bool backward)
        {
            if (backward)
            {
                self.Version = DailyBossConfig.GetBossStartTime(-1);
            }
        }
    }
}
