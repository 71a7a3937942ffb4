using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 秘境点数游戏: a pointer runs along a bar (at the config's speed) and the player stops it; the stop hits when it
    /// lies within the target, a window of the config's Dist (as a share of the bar) around a point the seed draws.
    /// The rule is shared with the client and shows in no file: the window and the draw are guessed.
    /// </summary>
    public class BaseSGamePoint
    {
        public float Target { get; private set; }
        public float Dist { get; private set; }

        public static BaseSGamePoint Create(SGamePointType type, DData data)
        {
            var random = new RandomX(data.QueryLong("seed"));
            return new BaseSGamePoint { Target = random.Next(0, 1001) / 1000f, Dist = data.QueryFloat("dist") };
        }

        /// <summary>
        /// Whether the stop (a share of the bar, 0 to 1) lies within the target's window.
        /// </summary>
        public bool IsMatch(float percent)
        {
            return System.Math.Abs(percent - Target) <= Dist / 2;
        }
    }
}
