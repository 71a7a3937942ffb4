/*
 * Checks that DestinyArenaComponent's version is the current 28-day season's start during its
 * first 14 days and that start plus 14 days afterwards, by shifting the game clock and rebuilding
 * the component at each probe time.
 */
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class WorldplayTests
    {
        /// <summary>
        /// The game server's destiny arena version (what it sends its zone calls with): the season's
        /// start in the first 14 days, the second sub-season's start after them.
        /// </summary>
        [Fact]
        public void TheDestinyArenaVersionIsTheSeasonStartThenTheSecondHalfsFromItsFifteenthDay()
        {
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (DestinyArenaComponentSystem).Assembly);
            Game.Scene.AddSingleton<TimerComponent>();
            const int Season = 28 * 86400;
            int first = DateMgr.Game.GetTime(DestinyArenaConfig.StartTime);
            // Integer division floors to whole seasons: 60 days after the first start gives first
            // plus 56 days.
            int start = first + (DateMgr.Game.Now - first) / Season * Season;
            try
            {
                Assert.Equal(start, VersionAt(start + 2 * 86400 + 3600));
                Assert.Equal(start + 14 * 86400, VersionAt(start + 15 * 86400 + 3600));
            }
            finally
            {
                // Undoes the clock shift so later tests see real time.
                DateMgr.Game.SetShiftTimeValue(0);
                Game.Close();
            }
        }

        private static long VersionAt(int time)
        {
            // Clearing the shift first makes Now the real time, so the new millisecond shift lands
            // Now exactly on time.
            DateMgr.Game.SetShiftTimeValue(0);
            DateMgr.Game.SetShiftTimeValue((time - DateMgr.Game.Now) * 1000L);
            // Removing before adding makes GetVersion run on a new component at the shifted time.
            Game.Scene.RemoveComponent<DestinyArenaComponent>();
            return Game.Scene.AddSingleton<DestinyArenaComponent>().GetVersion();
        }
    }
}
