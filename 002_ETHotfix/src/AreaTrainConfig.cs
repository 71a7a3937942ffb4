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
