using System;
using ETHotfix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The fixed-point rules the battles rest on. Fix64 holds value * 2^16 in a long, so each
    /// expected raw value below is worked out by hand from that.
    /// </summary>
    public class FixTests
    {
        static Fix64 Raw(long raw) => Fix64.New(raw);

        [Fact]
        public void SecondsBecomeWholeMilliseconds()
        {
            // 1.2345f is 80904.19 raw steps, so 80904; * 1000 is 1234.497 ms, cut to 1234.
            Assert.Equal(1234, 1.2345f.MicroSec());
            // 0.1f rounds to 6554 raw (0.100006), not down to 6553 (0.09999), so 100, not 99.
            Assert.Equal(100, 0.1f.MicroSec());
        }

        [Fact]
        public void MultiplyRoundsToTheNearestStepWithHalvesAwayFromZero()
        {
            // 1 raw * 0.5 is half a step: away from zero on both sides, so negation commutes.
            Assert.Equal(Raw(1), Raw(1) * Fix64.inverse_1_2);
            Assert.Equal(Raw(-1), Raw(-1) * Fix64.inverse_1_2);
            // 3 raw * 0.25 = 0.75 raw -> 1; 5 raw * 0.25 = 1.25 raw -> 1.
            Assert.Equal(Raw(1), Raw(3) * Fix64.inverse_1_4);
            Assert.Equal(Raw(1), Raw(5) * Fix64.inverse_1_4);
            // Past int range the value stays exact: 2147483647 * 4 = 8589934588.
            Assert.Equal(Raw(8589934588L << 16), Fix64.New(int.MaxValue) * 4);
        }

        [Fact]
        public void DivideRoundsToTheNearestStepAndRefusesZero()
        {
            // 65536 / 3 = 21845.33 -> 21845; 131072 / 3 = 43690.67 -> 43691.
            Assert.Equal(Raw(21845), Fix64.one / 3);
            Assert.Equal(Raw(43691), Fix64.New(2) / 3);
            Assert.Equal(Raw(-43691), Fix64.New(-2) / 3);
            // 1 raw / 2 is half a step -> 1.
            Assert.Equal(Raw(1), Raw(1) / 2);
            Assert.Throws<DivideByZeroException>(() => Fix64.one / Fix64.zero);
        }

        [Fact]
        public void OverflowStopsAtMaximum()
        {
            Assert.Equal(Fix64.maximum, Fix64.maximum + Fix64.one);
            Assert.Equal(Fix64.maximum, Fix64.maximum * 2);
            Assert.Equal(-Fix64.maximum, Fix64.maximum * -2);
            Assert.Equal(-Fix64.maximum, -Fix64.maximum - Fix64.one);
            // Dividing by one raw step multiplies by 65536.
            Assert.Equal(Fix64.maximum, Fix64.New(1L << 50) / Raw(1));
            Assert.Equal(Fix64.maximum, Fix64.New(1e30));
        }

        [Fact]
        public void FloorGoesDownWhileIntValueCutsTowardZero()
        {
            Fix64 v = Fix64.New(-1.5f);
            Assert.Equal(Fix64.New(-2), Fix64.Floor(v));
            Assert.Equal(-1, v.int_value);
            Assert.Equal(Fix64.New(-2), Fix64.Floor(Fix64.New(-2)));
            Assert.Equal(Fix64.New(-1), Fix64.Floor(Raw(-1)));
            Assert.Equal(Fix64.one, Fix64.Floor(Fix64.New(1.99f)));
        }

        [Fact]
        public void ClampKeepsTheValueInsideItsBounds()
        {
            Fix64 lo = Fix64.New(0.3f), hi = Fix64.New(0.8f);
            Assert.Equal(lo, Fix64.Clamp(Fix64.New(0.1f), lo, hi));
            Assert.Equal(hi, Fix64.Clamp(Fix64.New(2), lo, hi));
            Assert.Equal(Fix64.New(0.5f), Fix64.Clamp(Fix64.New(0.5f), lo, hi));
            Assert.Equal(hi, Fix64.Clamp(hi, lo, hi));
            Assert.Equal(Fix64.zero, Fix64.Clamp01(Fix64.minus_one));
        }

        [Fact]
        public void DistanceIsOnTheXYPlaneRoundedToTheNearestStep()
        {
            Assert.Equal(Fix64.New(5), Fix3.Distance2(Fix3.New(0, 0, 10), Fix3.New(3, 4, 0)));
            Assert.Equal(Fix64.New(5), Fix3.Distance2(Fix3.New(-1, -1), Fix3.New(-4, 3)));
            // sqrt(2) * 65536 = 92681.90 -> 92682.
            Assert.Equal(Raw(92682), Fix3.Distance2(Fix3.zero, Fix3.New(1, 1)));
            Assert.Equal(Fix64.zero, Fix3.Distance2(Fix3.right, Fix3.right));
        }
    }
}
