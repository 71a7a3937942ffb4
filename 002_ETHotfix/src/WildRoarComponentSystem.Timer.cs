using System;
using ETModel;

namespace ETHotfix
{
    public static partial class WildRoarComponentSystem
    {
        /// <summary>
        /// After a hotfix reload the timers call the reloaded code: the week's timer its OnTimer,
        /// and the settlement timer is set again (once the race data is loaded).
        /// </summary>
        public static void Load(this WildRoarComponent self)
        {
            self.Timer?.SetHandler(t => self.OnTimer(t));
            if (self.Data != null)
            {
                self.RefreshTimer();
            }
        }

        /// <summary>
        /// Starts the week's timer from the schedule (WildRoarConfig); nodes already gone this week are skipped.
        /// </summary>
        private static void CreateTimer(this WildRoarComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = WildRoarConfig.CreateTimer();
            self.Timer.SetHandler(t => self.OnTimer(t)).ConfigSkipLoop(true).ConfigSkipNode().Start();
        }

        /// <summary>
        /// Sets the settlement timer to the next expiry of any legion's buffs or downed players,
        /// for that legion (none when nothing is due to expire).
        /// </summary>
        public static void RefreshTimer(this WildRoarComponent self)
        {
            self.DeleteTimer();
            long next = long.MaxValue;
            string guid = null;
            foreach (WildRoarLegion legion in self.Data.Legions.Values)
            {
                if (legion.Buffs != null)
                {
                    foreach (var pair in legion.Buffs)
                    {
                        foreach (long time in ((DData)pair.Value).QueryLongList("sq"))
                        {
                            if (time < next)
                            {
                                next = time;
                                guid = legion.Guid;
                            }
                        }
                    }
                }
                if (legion.DownPlayer != null)
                {
                    foreach (var pair in legion.DownPlayer)
                    {
                        long time = (long)pair.Value;
                        if (time < next)
                        {
                            next = time;
                            guid = legion.Guid;
                        }
                    }
                }
            }
            if (guid == null)
            {
                return;
            }
            self.SettlementGuid = guid;
            long delay = Math.Max(0L, next - DateMgr.Game.Now) * 1000;
            self.SettlementId = TimerComponent.Instance.Delay(delay, () =>
            {
                self.SettlementId = 0;
                self.OnSettlement();
            });
        }
    }
}
