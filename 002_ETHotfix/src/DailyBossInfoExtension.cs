/*
 * Schedules and resets a rotating daily boss. Boss ids cycle through CommonConfig.DailyBossList,
 * and each round's settlement moment is derived from its start time. The boss is closed on the day
 * that GetDayOfWeek reports as 1.
 */
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static class DailyBossInfoExtension
    {
        public static int NextDailyBossID(this Player self, long time = 0)
        {
            int index = DailyBossConfig.GetBossIndex(time);
            int length = CommonConfig.DailyBossList.Length;
            // The index wraps after the last boss; for example, index 4 in a 5-entry list gives
            // position 0.
            return DailyBossConfig.GetDailyBossId((index + 1) % length);
        }
        public static bool IsDailyBossOpen(this Player self)
        {
            if (self.DailyBossInfo == null)
            {
                return false;
            }
            return self.DailyBossInfo.IsOpen();
        }

        public static void UpdateDaily(this DailyBossInfo self)
        {
            self.BattleUse = 0;
            self.BattleBuy = 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long GetBalanceTime(this DailyBossInfo self)
        {
            return DailyBossConfig.ToBalanceTime(self.StartTime);
        }

        public static int GetLeftTime(this DailyBossInfo self, long time = -1)
        {
            if (time < 0L)
            {
                time = DateMgr.Game.Now;
            }
            // The difference is in clock units and turns negative once settlement has passed.
            return (int)(self.GetBalanceTime() - time);
        }

        public static void UpdateInfo(this DailyBossInfo self)
        {
            self.AccuDamage = 0L;
            // The server reward id is cleared only when the finished round recorded no boss
            // damage.
            if (self.BossDamage == 0L && self.ServerRewardId > 0)
            {
                self.ServerRewardId = 0;
            }
            self.BossDamage = 0L;
            self.BossStep = 0;
        }

        public static bool IsOpen(this DailyBossInfo self)
        {
            int dayOfWeek = DateMgr.Game.GetDayOfWeek();
            bool ok = dayOfWeek != 1;
            return ok;
        }

        public static bool IsZoneOpen(this DailyBossInfo self, long serverOpenTime)
        {
            UnlockConfig unlockConfig = SingleComponent<UnlockHelper>.Instance.GetConfig(BuildType.DailyBoss);
            // The zone opens once settlement falls after the UnlockValue-th day counted from
            // server opening. For example, with UnlockValue 3 the balance time must be later than
            // the open time plus 2 days.
            return serverOpenTime + (unlockConfig.UnlockValue - 1) * 86400 < self.GetBalanceTime();
        }
    }
}
