/*
 * Unit tests for the game clock and the code driven by it: event and time-task dispatch,
 * TimerComponent ordering and removal, ChainTimer node callbacks, coroutine lock queues, seeded
 * and weighted random picks, zone-relative day and week starts, and the shift and scale of a
 * DateMgr. Tests that need time to pass move the shared DateMgr.Game forward with
 * AddShiftTimeValue and then call Game.Update, so due timers run inside that frame. Each of these
 * tests sets the shift back to 0 in a finally block, because the shifted game clock would
 * otherwise carry into every later test. The static events list links the nested handler classes
 * to the first test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ETModel;
using Xunit;

namespace Tests
{
    public class TimeTests
    {
        /// <summary>
        /// The test never holds the handler or task instances, so they record into this static
        /// list. The first test clears it only after the scene is rebuilt, so anything recorded
        /// during setup is discarded.
        /// </summary>
        private static readonly List<string> events = new List<string>();

        /// <summary>
        /// Records the hour it is given as "hour N", so the test can compare it with GetHourOfDay
        /// read after the clock moves.
        /// </summary>
        [Event("Hourly")]
        private class HourlyRecorder : AEvent<long, int>
        {
            public override void Run(long now, int hour) => events.Add($"hour {hour}");
        }

        /// <summary>
        /// Takes no arguments and records only "day"; the first test expects it only when the local
        /// day has changed.
        /// </summary>
        [Event("Daily")]
        private class DailyRecorder : AEvent
        {
            public override void Run() => events.Add("day");
        }

        /// <summary>
        /// Bound to AppType.Zone while the test server runs as Game, so this task must never run;
        /// any "zone" entry would break the exact list comparisons in the first test.
        /// </summary>
        [TimeTask(AppType.Zone)]
        private class ZoneTask : ATimeTask
        {
            public override string Name => nameof(ZoneTask);

            /// <summary>
            /// If the task did start, stepping one minute from the day start would call OnStep on
            /// each step the clock passes, and the "zone" entries would show up in events.
            /// </summary>
            protected override void Setup() => this.m_Scheduler.SetTime(DateMgr.Game.GetDayStartTime()).SetStep(1, TimeUnitType.Minute);

            protected override void OnStep(TimeScheduler scheduler) => events.Add("zone");
        }

        /// <summary>
        /// The time tasks of the server's app type start with it: each hour of the game clock runs
        /// the Hourly event, the first hour of a new day the Daily one too; a task of another app
        /// type never runs.
        /// </summary>
        [Fact]
        public void HourlyAndDailyEventsRunOnTheGameClockAndOtherAppTypesTasksDoNot()
        {
            // Reading Game.Scene makes sure a scene exists before Close tears it down, so the test
            // starts from an empty scene whatever earlier tests left in it.
            _ = Game.Scene;
            Game.Close();
            // The three assemblies let the event system find the model types, the hotfix hourly
            // task, and the recorders and ZoneTask nested in this class.
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (ETHotfix.HourlyEventTask).Assembly);
            Game.EventSystem.Add("Tests", typeof (TimeTests).Assembly);
            // The app type comes from the command-line options; Game is what leaves ZoneTask out.
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appType", "Game" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<TimeTaskComponent>();
            events.Clear();
            try
            {
                // The day is read before the shift so that a shift across midnight can be detected
                // and the extra "day" entry expected.
                int day = DateMgr.Game.GetLocalDay();
                // 3600_000 ms is one hour. For example, a run at 13:40 moves to 14:40 and expects
                // ["hour 14"]. A run at 23:30 moves to 00:30 of the next day and expects ["hour
                // 0", "day"].
                DateMgr.Game.AddShiftTimeValue(3600_000);
                Game.Update();
                List<string> first = new List<string> { $"hour {DateMgr.Game.GetHourOfDay()}" };
                if (DateMgr.Game.GetLocalDay() != day)
                {
                    first.Add("day");
                }
                Assert.Equal(first, events);

                // A whole day passes 24 hour boundaries, yet the expectation adds only one "hour"
                // entry and one "day". A single Update after a jump therefore reports the hour it
                // lands on, not each hour skipped.
                DateMgr.Game.AddShiftTimeValue(86400_000);
                Game.Update();
                Assert.Equal(first.Concat(new[] { $"hour {DateMgr.Game.GetHourOfDay()}", "day" }), events);
            }
            finally
            {
                // Puts the shared game clock back on real time and empties the scene for the next
                // test.
                DateMgr.Game.SetShiftTimeValue(0);
                Game.Close();
            }
        }

        [Fact]
        public void TimersFireInOrderOfTheirTimeOnTheGameClock()
        {
            DllHelper.RegisterModelAssembly();
            // The singleton is kept so the test can add and remove timers on it directly.
            TimerComponent timer = Game.Scene.AddSingleton<TimerComponent>();
            List<string> ran = new List<string>();
            // WaitAsync completes with true when its time comes and false if it is cancelled; the
            // local function records which of the two happened.
            async ETVoid Wait()
            {
                ran.Add(await timer.WaitAsync(20_000) ? "wait" : "cancelled");
            }

            try
            {
                // Timers are added out of due order (30 s, then 10 s, then 5 s), so the order they
                // run in must come from their due times, not from insertion.
                timer.Delay(30_000, () => ran.Add("c"));
                timer.Delay(10_000, () => ran.Add("a"));
                // Delay returns an id, and Remove cancels with it; the 5 s callback must never
                // appear even after its time has passed.
                timer.Remove(timer.Delay(5_000, () => ran.Add("removed")));
                Wait().Coroutine();
                // No shift has been applied yet, so nothing is due.
                Game.Update();
                Assert.Empty(ran);

                // 25 s passes the removed 5 s timer, "a" at 10 s and the wait at 20 s, but not "c"
                // at 30 s. Hence "a", "wait" in due order from one Update.
                DateMgr.Game.AddShiftTimeValue(25_000);
                Game.Update();
                Assert.Equal(new[] { "a", "wait" }, ran);
                // A total of 35 s now passes the 30 s timer as well.
                DateMgr.Game.AddShiftTimeValue(10_000);
                Game.Update();
                Assert.Equal(new[] { "a", "wait", "c" }, ran);
            }
            finally
            {
                DateMgr.Game.SetShiftTimeValue(0);
            }
        }

        [Fact]
        public void AChainTimerPassesTheNodesGoneAtStartThenRunsEachNodeAfterItsOffset()
        {
            DllHelper.RegisterModelAssembly();
            Game.Scene.AddSingleton<TimerComponent>();
            List<int> states = new List<int>();
            // Now is in seconds, while the shifts below are in milliseconds. The start is placed 3
            // days and 12 hours (302400 s) minus 10 s before now, which the next assertions read
            // back as the final race time.
            long start = DateMgr.Game.Now - (3 * 86400 + 12 * 3600) + 10; // the final race is 10 s away
            // The callback records each state the timer enters. Nodes already behind the clock are
            // passed at start without calling it, so states stays empty here.
            ChainTimer timer = ETHotfix.ZoneDestinyArenaCupConfig.StartClient(t => states.Add(t.State), start);
            try
            {
                Assert.Equal(ETHotfix.ZoneDestinyArenaCupState.FinalVote1, timer.State);
                // The race time is start + 302400, which is now + 10 s.
                Assert.Equal(start + 3 * 86400 + 12 * 3600, timer.GetStateTime(ETHotfix.ZoneDestinyArenaCupState.FinalRace));

                DateMgr.Game.AddShiftTimeValue(60_000); // the node has come, its 90 s offset not yet
                Game.Update();
                Assert.Empty(states);
                // After 120 s the race node plus its 90 s offset is due, and the extra 8400 s also
                // reaches the first play node. One Update fires both, in node order.
                DateMgr.Game.AddShiftTimeValue(60_000 + 8400_000); // past the offset and the first play
                Game.Update();
                Assert.Equal(new[] { ETHotfix.ZoneDestinyArenaCupState.FinalRace, ETHotfix.ZoneDestinyArenaCupState.FinalPlay1 }, states);

                // After Dispose no further node runs, even a whole day later, so the count stays
                // at the two recorded.
                timer.Dispose();
                DateMgr.Game.AddShiftTimeValue(86400_000);
                Game.Update();
                Assert.Equal(2, states.Count);
            }
            finally
            {
                timer.Dispose();
                DateMgr.Game.SetShiftTimeValue(0);
            }
        }

        [Fact]
        public void LockWaitersRunInOrderAndTheNextIsReleasedWhenTheHolderDisposes()
        {
            // Waits on the same type and key queue behind each other; a different key gets its own
            // queue.
            CoroutineLockComponent locks = Game.Scene.AddSingleton<CoroutineLockComponent>();
            ETTask<CoroutineLock> a = locks.Wait(CoroutineLockType.Player, 1, "a");
            ETTask<CoroutineLock> b = locks.Wait(CoroutineLockType.Player, 1, "b");
            ETTask<CoroutineLock> c = locks.Wait(CoroutineLockType.Player, 1, "c");
            ETTask<CoroutineLock> other = locks.Wait(CoroutineLockType.Player, 2, "other");
            // Only the first waiter of key 1 and the sole waiter of key 2 get the lock at once.
            Assert.True(a.IsCompleted && other.IsCompleted);
            Assert.False(b.IsCompleted || c.IsCompleted);
            // The queue for key 1 keeps the waiters' names in arrival order.
            Assert.Equal(new[] { "a", "b", "c" }, locks.Get(CoroutineLockType.Player)[1].ToArray());

            // Disposing the holder hands the lock to the next waiter, "b", and only to it.
            a.GetResult().Dispose();
            Assert.True(b.IsCompleted);
            Assert.False(c.IsCompleted);
            // A second Dispose of the same lock releases nothing more, so "c" still waits.
            a.GetResult().Dispose();
            Assert.False(c.IsCompleted);
            b.GetResult().Dispose();
            // With "a" and "b" gone, "c" is now at the head of the queue.
            Assert.Equal("c", locks.Get(CoroutineLockType.Player)[1].Peek());

            c.GetResult().Dispose();
            other.GetResult().Dispose();
            // Once every holder has disposed, the type's queues are empty and their total count is
            // 0.
            Assert.True(locks.Get(CoroutineLockType.Player).Empty);
            Assert.Equal(0, locks.Get(CoroutineLockType.Player).Total);
        }

        [Fact]
        public void SeededPicksRepeatAndWeightedPicksSkipZeroWeights()
        {
            // Each call takes its own instance seeded with the value given; the using statement
            // disposes it after the three draws.
            int[] Draw(long seed)
            {
                using RandomX random = RandomX.Get(seed);
                return new[] { random.Next(1000), random.Select(new[] { 0, 5, 0, 5 }), random.Select(1, 3) };
            }

            // The same seed gives the same three values, including the weighted and ranged picks.
            Assert.Equal(Draw(42), Draw(42));
            HashSet<int> picked = new HashSet<int>();
            HashSet<int> ranged = new HashSet<int>();
            // Two hundred draws make it very likely that every allowed value turns up at least
            // once.
            for (int i = 0; i < 200; i++)
            {
                picked.Add(RandomX.I.Select(new List<int> { 0, 5, 0, 5 }));
                ranged.Add(RandomX.I.Select(1, 3));
            }

            // Weights of 0 are never picked, so only indexes 1 and 3 appear.
            Assert.Equal(new[] { 1, 3 }, picked.OrderBy(v => v));
            // Select(1, 3) includes both ends, because 3 is among the values drawn.
            Assert.Equal(new[] { 1, 2, 3 }, ranged.OrderBy(v => v));
            // When every weight is 0 there is nothing to pick, and -1 comes back.
            Assert.Equal(-1, RandomX.I.Select(new[] { 0, 0 }, 10));
            int[] some = RandomX.I.SelectNFromM(10, 4);
            // Four distinct indexes, each in 0..9.
            Assert.Equal(4, some.Distinct().Count(v => v >= 0 && v < 10));
        }

        [Fact]
        public void DaysAndWeeksStartInTheZone()
        {
            // 1700000000 is 2023-11-14 22:13:20 UTC, a Tuesday; at UTC+8 it is Wednesday 06:13:20.
            DateMgr east8 = new DateMgr(8 * 3600);
            Assert.Equal(1699977600, east8.GetDayStartTime(1700000000)); // 2023-11-15 00:00 +8
            Assert.Equal(1699804800, east8.GetWeekStartTime(1700000000)); // Monday 2023-11-13 00:00 +8
            // Days of the week count from Monday as 1: this Wednesday is 3, and at offset 0 the
            // same instant is a Tuesday, 2.
            Assert.Equal(3, east8.GetDayOfWeek(1700000000));
            Assert.Equal(1698768000, east8.GetMonthStartTime(1700000000)); // 2023-11-01 00:00 +8
            // GetTime reads a yyyyMMddHHmmss string as local time in the manager's zone, so it
            // returns the day start asserted above.
            Assert.Equal(1699977600, east8.GetTime("20231115000000"));
            Assert.Equal("2023-11-15 06:13:20", east8.GetTimeDesc(1700000000, "yyyy-MM-dd HH:mm:ss"));
            // Sunday 23:00 still belongs to the week of Monday the 13th; Monday 00:00 starts the next.
            Assert.Equal(1699804800, east8.GetWeekStartTime(1700406000));
            // An instant exactly at a week start is its own week start.
            Assert.Equal(1700409600, east8.GetWeekStartTime(1700409600));
            // The last second before local midnight and midnight itself fall on different days.
            Assert.False(east8.IsSameDay(1700409599, 1700409600));

            DateMgr utc = new DateMgr(0);
            // At offset 0 the same instant still falls on the previous calendar day, so its day
            // start is 8 hours later than in the +8 zone.
            Assert.Equal(1699920000, utc.GetDayStartTime(1700000000)); // 2023-11-14 00:00 UTC
            Assert.Equal(1699833600, utc.GetWeekStartTime(1700000000));
            Assert.Equal(2, utc.GetDayOfWeek(1700000000));
        }

        [Fact]
        public void ShiftAndScaleMoveTheGameClockWithoutJumpsAndResetReturnsToRealTime()
        {
            // A private DateMgr is used, so the shared game clock is never touched and this test
            // needs no finally block.
            DateMgr clock = new DateMgr(0);
            // How far the game clock runs ahead of real time, in milliseconds.
            long Ahead() => clock.GetMillisecond() - clock.GetRealMillisecond();

            clock.SetShiftTimeValue(86_400_000);
            // A tolerance of ±2 ms allows for time passing between the two reads.
            Assert.InRange(Ahead(), 86_399_998, 86_400_002);
            // Now is in seconds, so the one-day shift shows as about 86400.
            Assert.InRange(clock.Now - clock.GetRealMillisecond() / 1000, 86_399, 86_401);

            // At scale 100 the game clock gains 99 ms on real time for each real millisecond.
            clock.SetTimeScale(100);
            Thread.Sleep(30);
            long ahead = Ahead();
            // Only 25 of the 30 ms slept are counted, leaving a margin for sleep timing: 86 400
            // 000 + 99 × 25 = 86 402 475 at least.
            Assert.True(ahead >= 86_400_000 + 99 * 25, $"{ahead}");

            // Back to scale 1, the time reached is kept and no longer runs ahead.
            clock.SetTimeScale(1);
            // Going back to scale 1 keeps the time already reached instead of jumping back to the
            // plain shift.
            Assert.True(Ahead() >= ahead - 2);
            long kept = Ahead();
            Thread.Sleep(30);
            Assert.InRange(Ahead(), kept - 2, kept + 2);

            // Setting the shift to 0 also drops what the scaling added, bringing the lead back to
            // about 0.
            clock.SetShiftTimeValue(0);
            Assert.InRange(Ahead(), -2, 2);
        }
    }
}
