// Stand-in for the NPBehave library's Clock (no registry serves the library): the time source of
// behaviour trees. Only what the server calls: it is made with a random source and advanced by Update.
using System;

namespace NPBehave
{
    public class Clock
    {
        private readonly Func<float> m_Random;

        public double ElapsedTime { get; private set; }

        /// <summary>
        /// random gives a number from -1 to 1 for timer variance; the battle passes () => 0f.
        /// </summary>
        public Clock(Func<float> random)
        {
            m_Random = random;
        }

        public void Update(float deltaTime)
        {
            ElapsedTime += deltaTime;
        }
    }
}
