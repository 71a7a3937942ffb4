using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Picks the players to suggest as friends from the figures offered to it: those seen most
    /// recently (by day) first, then those nearest in max power ("mpw"); the ignored guids are
    /// never picked.
    /// </summary>
    public class FriendSelector
    {
        private readonly HashSet<string> ignores = new HashSet<string>();
        private readonly List<(string Guid, DData Figure, long Days, long Distance)> candidates = new List<(string, DData, long, long)>();
        private long power;
        private long now;

        public void Initialize(IEnumerable<string> ignores, long power, long now)
        {
            this.ignores.Clear();
            if (ignores != null)
            {
                this.ignores.UnionWith(ignores);
            }

            this.candidates.Clear();
            this.power = power;
            this.now = now;
        }

        /// <summary>
        /// A figure's last seen time is the later of its last online ("lont") and offline ("loft").
        /// </summary>
        public void Insert(string guid, DData figure)
        {
            if (this.ignores.Contains(guid))
            {
                return;
            }

            long seen = Math.Max(figure.QueryLong("lont"), figure.QueryLong("loft"));
            long days = Math.Max(0, this.now - seen) / 86400;
            long distance = Math.Abs(figure.QueryLong("mpw") - this.power);
            this.candidates.Add((guid, figure, days, distance));
        }

        /// <summary>
        /// Sets the count best picks into output, by guid, each built from its figure.
        /// </summary>
        public void Take(DData output, int count, Func<DData, DData> build)
        {
            this.candidates.Sort((a, b) => a.Days != b.Days ? a.Days.CompareTo(b.Days) : a.Distance.CompareTo(b.Distance));
            for (int i = 0; i < count && i < this.candidates.Count; i++)
            {
                output.Set(this.candidates[i].Guid, build(this.candidates[i].Figure));
            }

            this.candidates.Clear();
        }
    }
}
