// Stand-in for the NPBehave library's Clock (no registry serves the library): the time source of
// behaviour trees. It is made with a random source and advanced by Update, which steps each node
// that waits on the clock (an action that has not answered yet).
using System;
using System.Collections.Generic;

namespace NPBehave
{
    public class Clock
    {
        private readonly Func<float> m_Random;
        private readonly List<System.Action> m_UpdateObservers = new List<System.Action>();

        public double ElapsedTime { get; private set; }

        /// <summary>
        /// random gives a number from -1 to 1 for timer variance; the battle passes () => 0f.
        /// </summary>
        public Clock(Func<float> random)
        {
            m_Random = random;
        }

        public void AddUpdateObserver(System.Action action)
        {
            if (!m_UpdateObservers.Contains(action))
            {
                m_UpdateObservers.Add(action);
            }
        }

        public void RemoveUpdateObserver(System.Action action)
        {
            m_UpdateObservers.Remove(action);
        }

        public void Update(float deltaTime)
        {
            ElapsedTime += deltaTime;
            // A node that starts during the pass is stepped from the next update on; one that
            // stops is not stepped again.
            foreach (System.Action action in m_UpdateObservers.ToArray())
            {
                if (m_UpdateObservers.Contains(action))
                {
                    action();
                }
            }
        }
    }
}
