using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The ranks of the qualities and the races the unit rules compare: Qualities lists every
    /// quality from the lowest to the highest, HeroQualities the steps a hero climbs (its stars).
    /// </summary>
    public partial class CollectionUtil : SingleComponent<CollectionUtil>
    {
        /// <summary>
        /// Every quality, lowest first. The first commit brings no quality table: the rank is
        /// taken as the order of the Quality enum.
        /// </summary>
        public List<int> Qualities { get; } = new List<int>();

        /// <summary>
        /// The 0-based rank of each quality in Qualities.
        /// </summary>
        public Dictionary<int, int> Quality2Index { get; } = new Dictionary<int, int>();

        /// <summary>
        /// The hero quality steps, lowest first: a hero's star is its step (1-based). Guessed as
        /// Purple to Black.
        /// </summary>
        public List<int> HeroQualities { get; } = new List<int>();

        public void Awake()
        {
            this.Qualities.Clear();
            this.Quality2Index.Clear();
            this.HeroQualities.Clear();
            foreach (Quality quality in Enum.GetValues(typeof(Quality)))
            {
                this.Quality2Index[(int)quality] = this.Qualities.Count;
                this.Qualities.Add((int)quality);
            }
            for (int q = (int)Quality.Purple; q <= (int)Quality.Black; q++)
            {
                this.HeroQualities.Add(q);
            }
        }

        /// <summary>
        /// The rank of a quality: its 0-based index in Qualities when isIndex, else 1-based; a
        /// quality not known ranks below all (-1, 0).
        /// </summary>
        public int GetQualityNo(int quality, bool isIndex = false)
        {
            int index = this.Quality2Index.TryGetValue(quality, out int i) ? i : -1;
            return isIndex ? index : index + 1;
        }

        public int GetQualityDelta(int lhs, int rhs)
        {
            return this.GetQualityNo(lhs) - this.GetQualityNo(rhs);
        }

        public bool IsQualityGreater(int lhs, int rhs)
        {
            return this.GetQualityDelta(lhs, rhs) > 0;
        }

        public bool IsQualityGreaterOrEqual(int lhs, int rhs)
        {
            return this.GetQualityDelta(lhs, rhs) >= 0;
        }

        public bool IsQualitySmaller(int lhs, int rhs)
        {
            return this.GetQualityDelta(lhs, rhs) < 0;
        }

        public bool IsQualitySmallerOrEqual(int lhs, int rhs)
        {
            return this.GetQualityDelta(lhs, rhs) <= 0;
        }

        /// <summary>
        /// A hero's star at this quality (1 for the first hero step); 0 for a quality that is no
        /// hero step.
        /// </summary>
        public int GetHeroQualityStar(int quality)
        {
            return this.HeroQualities.IndexOf(quality) + 1;
        }

        /// <summary>
        /// The hero step after this quality; the top step stays, a quality below the steps goes
        /// to the first.
        /// </summary>
        public int GetNextHeroQuality(int quality)
        {
            int index = this.HeroQualities.IndexOf(quality);
            if (index < 0)
            {
                return this.IsQualitySmaller(quality, this.HeroQualities[0]) ? this.HeroQualities[0] : quality;
            }
            return this.HeroQualities[Math.Min(index + 1, this.HeroQualities.Count - 1)];
        }

        /// <summary>
        /// The races of the wish slots of the all-race draw wish, slot 1 first. Guessed from the
        /// callers: the four basic races in the order CMD_UNIT_DISPLACE lists them.
        /// </summary>
        static readonly int[] WishRaces = { (int)UnitRace.Human, (int)UnitRace.Demon, (int)UnitRace.Elf, (int)UnitRace.Machinery };

        /// <summary>
        /// The race of the no-th (1-based) wish slot; 0 (None) for a slot that has none.
        /// </summary>
        public int GetRace(int no)
        {
            return no >= 1 && no <= WishRaces.Length ? WishRaces[no - 1] : (int)UnitRace.None;
        }

        public bool IsUnitRaceEqual(UnitRace lhs, UnitRace rhs)
        {
            return lhs == rhs;
        }

        /// <summary>
        /// The Dimming race is drawn apart from the others (its own draw records and guards).
        /// </summary>
        public bool IsDimmingRace(UnitRace race)
        {
            return race == UnitRace.Dimming;
        }

        public bool IsDimmingRace(int race)
        {
            return this.IsDimmingRace((UnitRace)race);
        }
    }
}
