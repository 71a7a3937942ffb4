using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// What a role's collectibles tell from their configs.
    /// </summary>
    public static class CollectionEnsExtension
    {
        /// <summary>
        /// The collectible's quality (its CollectionConfig's), 0 where no row has it.
        /// </summary>
        public static int GetQuality(this CollectionEns self)
        {
            return CollectionConfigCategory.Instance.Get(self.ID)?.Quality ?? 0;
        }

        /// <summary>
        /// Whether the collectible has its CollectionConfig row, given out as config.
        /// </summary>
        public static bool CheckCollection(this CollectionEns self, out CollectionConfig config)
        {
            config = CollectionConfigCategory.Instance.Get(self.ID);
            return config != null;
        }

        /// <summary>
        /// How many collectibles the role has of that quality.
        /// </summary>
        public static int GetQualityCount(this CollectionContainer self, int quality)
        {
            int count = 0;
            foreach (CollectionEns ens in self.Values)
            {
                if (ens.GetQuality() == quality)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
