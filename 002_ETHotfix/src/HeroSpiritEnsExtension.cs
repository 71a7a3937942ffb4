using ETModel;

namespace ETHotfix
{
    public static class HeroSpiritEnsExtension
    {
        /// <summary>
        /// After a spirit's star or state changed: its container takes out what the spirit added
        /// (worked out from its kept achieve) and adds it again as it is now.
        /// </summary>
        public static void AfterEnsRefresh(this HeroSpiritEns self, DData data = null, bool incremental = false)
        {
            if (self.Container is HeroSpiritContainer container)
            {
                HeroSpiritContainer.BindProxy?.Invoke(container, self, false);
                HeroSpiritContainer.BindProxy?.Invoke(container, self, true);
            }
        }
    }
}
