using System.Collections.Generic;

namespace ETHotfix
{
    public partial class CollectionUtil
    {
        /// <summary>
        /// The races a race draw can be opened for (CMD_DRAW_RACE_UNLOCK): the four basic races, as
        /// the wish slots list them.
        /// </summary>
        public List<int> NormalRace { get; } = new List<int>(WishRaces);
    }
}
