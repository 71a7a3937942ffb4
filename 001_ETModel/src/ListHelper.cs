using System.Collections.Generic;

namespace ETModel
{
    public static class ListHelper
    {
        /// <summary>
        /// Whether the list holds the value; a null list holds nothing.
        /// </summary>
        public static bool Contains<T>(IList<T> list, T value)
        {
            return list != null && list.IndexOf(value) >= 0;
        }

        private static readonly System.Random s_Random = new System.Random();

        /// <summary>
        /// Puts the list in a random order (each order as likely), drawn from random when given
        /// (a battle's, so it replays the same), else from a shared generator.
        /// </summary>
        public static void SortRandom<T>(this IList<T> list, RandomX random = null)
        {
            if (list == null)
                return;
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j;
                if (random != null)
                    j = random.Next(i + 1);
                else
                    lock (s_Random)
                        j = s_Random.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
