using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 命运竞技场: the season's schedule (a 28-day loop of two 14-day sub-seasons), the days a cup
    /// opens and the arena's robot teams.
    /// </summary>
    public partial class DestinyArenaConfig
    {
        // Guessed from the callers (no file shows the schedule): the seasons start on a Monday.
        public const string StartTime = "20260601000000";
        public const int SeasonDays = 14;

        // Guessed: the cup of ZoneDestinyArenaCupConfig (4 days, 12 in all) opens on these days of
        // each sub-season; its index + 1 is the cup's season round.
        public static readonly int[] CupDays = { 1, 5, 9 };

        /// <summary>
        /// The season's schedule, in seconds from each season's start. Guessed hours: each day starts
        /// at 00:00, is settled from 21:50 and rewarded at 22:00; the season is settled on its last
        /// day after the day's reward and finishes at 23:50.
        /// </summary>
        public static ChainTimer CreateTimer()
        {
            ChainTimer timer = ChainTimer.Create("DestinyArena");
            timer.SetTime(StartTime)
                .SetInterval(SeasonDays * 2, TimeUnitType.Day)
                .AddNode(0, 1); // 赛季开启
            for (int season = 1; season <= 2; ++season)
            {
                long seasonStart = (season - 1) * SeasonDays * 24 * 3600L;
                timer.AddNode(seasonStart, DestinyArenaState.GetSeasonBegin(season));
                for (int day = 1; day <= SeasonDays; ++day)
                {
                    long dayStart = seasonStart + (day - 1) * 24 * 3600L;
                    timer.AddNode(dayStart, DestinyArenaState.GetDayState(season, day, DestinyArenaState.DailyStart))
                        .AddNode(dayStart + 21 * 3600 + 50 * 60, DestinyArenaState.GetDayState(season, day, DestinyArenaState.DailyBalance))
                        .AddNode(dayStart + 22 * 3600, DestinyArenaState.GetDayState(season, day, DestinyArenaState.DailyReward));
                }
            }
            long lastDay = (SeasonDays * 2 - 1) * 24 * 3600L;
            timer.AddNode(lastDay + 22 * 3600 + 10 * 60, 4) // 赛季结算
                .AddNode(lastDay + 22 * 3600 + 20 * 60, 7) // 赛季奖励
                .AddNode(lastDay + 23 * 3600 + 50 * 60, 5); // 赛季结束
            return timer;
        }

        public static bool CanCreateCup(int day)
        {
            return GetCupSeasonRound(day) > 0;
        }

        /// <summary>
        /// The cup's round in its sub-season of the day (1 the sub-season's first day) it opens on,
        /// 0 for a day no cup opens on.
        /// </summary>
        public static int GetCupSeasonRound(int day)
        {
            return System.Array.IndexOf(CupDays, day) + 1;
        }

        /// <summary>
        /// A robot team for the rank's defence team of that type, the same each time for that rank
        /// and type; models: the unit ids the rank's other robot teams took, added to.
        /// </summary>
        public static DData GetRandomRobot(int rank, int teamType, ref List<int> models)
        {
            // Guessed strength, as the area god fall's robots: castle level 80, units 255, quality 5.
            return SingleComponent<SlotHelper>.Instance.BuildRobotTeam(rank * 1000L + teamType, teamType, 80, 255, 5, models);
        }
    }
}
