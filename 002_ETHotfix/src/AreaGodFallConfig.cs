using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The area god fall (神陨): its services, the rank of each, and its weekly season.
    /// </summary>
    public static class AreaGodFallConfig
    {
        /// <summary>
        /// The service types of the god fall proxies (GodFallServiceProxy, AreaGodFallServiceProxy).
        /// </summary>
        public static readonly int[] AreaGodFallService = { 51, 52, 53, 54, 55, 56, 57, 58, 59, 60 };

        /// <summary>
        /// The service of a dist: the dists of one cross zone (one main dist) meet in one service.
        /// Guessed from the callers (they pass the dist and its zone's main dist).
        /// </summary>
        public static int GetService(int distId, int mainDistId, World world)
        {
            int id = mainDistId > 0 ? mainDistId : distId;
            int index = ((id - 1) % AreaGodFallService.Length + AreaGodFallService.Length) % AreaGodFallService.Length;
            return AreaGodFallService[index];
        }

        /// <summary>
        /// The rank of one service: the children of the area god fall rank, in service order.
        /// </summary>
        public static int GetRankIdByService(int service)
        {
            return RankType.AreaGodFallChild1 + (service - AreaGodFallService[0]);
        }

        // Guessed: a season is a week (no file shows its period).
        public static long GetSeasonStartTime()
        {
            return DateMgr.Game.GetWeekStartTime();
        }

        /// <summary>
        /// Joins from this time on may still take the bonus of an expired season: the last season's start.
        /// </summary>
        public static long GetSeasonExpireBonusTime()
        {
            return GetSeasonStartTime() - 7 * 24 * 3600L;
        }

        /// <summary>
        /// The season: begin at the week's start; each of six days a round at 12:00 and one at 20:00,
        /// each loading the teams, then a sub-round every 10 minutes; balance on day 7 at 00:00,
        /// finish at 00:10. The hours are guessed.
        /// </summary>
        public static ChainTimer CreateTimer()
        {
            ChainTimer timer = ChainTimer.Create("AreaGodFall")
                    .SetTime(GetSeasonStartTime())
                    .SetInterval(1, TimeUnitType.Weekly)
                    .AddNode(0, AreaGodFallState.BeginSeason);
            int[] hours = { 12, 20 };
            for (int day = 1; day <= AreaGodFallState.Days; ++day)
            {
                for (int round = 1; round <= AreaGodFallState.Rounds; ++round)
                {
                    timer.AddNode((day - 1) * 24 * 3600L + hours[round - 1] * 3600L, AreaGodFallState.GetState(day, round, 0));
                    for (int sub = 1; sub <= AreaGodFallState.SubRounds; ++sub)
                    {
                        timer.AppendNode(10 * 60, AreaGodFallState.GetState(day, round, sub));
                    }
                }
            }
            timer.AddNode(6 * 24 * 3600L, AreaGodFallState.BalanceSeason)
                    .AppendNode(10 * 60, AreaGodFallState.FinishSeason);
            return timer;
        }
    }
}
