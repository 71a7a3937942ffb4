using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The area training: its services (one a level band) and its weekly period.
    /// </summary>
    public static class AreaTrainConfig
    {
        /// <summary>
        /// The service types of the area training proxies.
        /// </summary>
        public static readonly int[] AreaTrainService = { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };

        /// <summary>
        /// The training service of a role's level in the world's period: the first band whose level
        /// bound (World.Game.AreaTrainLevel, set from CommonConfig at each period) covers it, the
        /// last band past every bound. Bounds read as upper bounds is a guess from the callers.
        /// </summary>
        public static int GetService(int level, World world)
        {
            int[] bounds = world?.Game.AreaTrainLevel;
            int index = AreaTrainService.Length - 1;
            if (bounds != null)
            {
                for (int i = 0; i < bounds.Length && i < AreaTrainService.Length; i++)
                {
                    if (level <= bounds[i])
                    {
                        index = i;
                        break;
                    }
                }
            }
            return AreaTrainService[index];
        }

        /// <summary>
        /// The game server's period timer: a period starts each week; the handler runs at each
        /// start, not for the one already running when the timer starts.
        /// </summary>
        public static ChainTimer StartServer(Action<ChainTimer> handler)
        {
            ChainTimer timer = ChainTimer.Create("AreaTrain")
                    .SetTime(DateMgr.Game.GetWeekStartTime())
                    .SetInterval(1, TimeUnitType.Weekly)
                    .AddNode(0, 1)
                    .SetHandler(handler)
                    .ConfigSkipLoop(true)
                    .ConfigSkipNode(true);
            timer.Start();
            return timer;
        }
    }
}
