using System;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules the battles rest on: a seeded fixed-point draw that replays, and a cancel hook a token
    /// can take back (the battle timers' waits).
    /// </summary>
    public class BattleTests
    {
        [Fact]
        public void FixedPointDrawsStayInRangeAndReplayFromTheSeed()
        {
            RandomX a = new RandomX(42), b = new RandomX(42);
            for (int i = 0; i < 200; i++)
            {
                Fix64 chance = a.Next(Fix64.one, 10000);
                Assert.Equal(chance, b.Next(Fix64.one, 10000));
                Assert.True(chance >= Fix64.zero && chance < Fix64.one);
                // 10000 steps: the value is a whole number of hundredths of a percent.
                int k = (int)Math.Round(chance.flt_value * 10000);
                Assert.Equal(Fix64.one * k / 10000, chance);

                Fix64 x = a.Next(Fix64.New(-3), Fix64.New(2.5f));
                Assert.Equal(x, b.Next(Fix64.New(-3), Fix64.New(2.5f)));
                Assert.True(x >= Fix64.New(-3) && x < Fix64.New(2.5f));
            }
        }

        [Fact]
        public void TokenRunsARegisteredActionOnceUnlessItWasRemoved()
        {
            int calls = 0;
            long seen = 0;
            Action<int, long> onCancel = (n, id) => { calls += n; seen = id; };
            int one = 1;
            long removedId = 7, keptId = 9;
            IAction removed = ActionWrapper.Create(onCancel, ref one, ref removedId);
            IAction kept = ActionWrapper.Create(onCancel, ref one, ref keptId);

            ETCancellationToken token = ETCancellationToken.Create();
            token.Register(removed);
            token.Register(kept);
            token.Remove(removed, true);
            token.Cancel();
            token.Cancel();

            Assert.Equal(1, calls);
            Assert.Equal(9, seen);
        }

        private class HookStore : DDomain
        {
            public HookStore() : base("HookStore")
            {
            }

            protected override void Import(DData data)
            {
            }
        }

        [Fact]
        public void HookBattleOfATypeIsMadeOnceUnderItsTypeAndFoundAgain()
        {
            var hookBattles = new HookBattleContainer(new HookStore(), new DData());

            HookBattleEns first = hookBattles.TryGet(7);

            Assert.Equal(7, first.Type);
            Assert.Same(first, hookBattles.TryGet(7));
            Assert.Same(first, hookBattles.Get(7));
            Assert.Null(hookBattles.Get(8));
        }
    }
}
