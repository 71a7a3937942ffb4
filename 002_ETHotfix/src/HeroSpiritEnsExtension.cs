using ETModel;

namespace ETHotfix
{
    public static class HeroSpiritEnsExtension
    {
        public static HeroSpiritConfig Config(this HeroSpiritEns self)
        {
            return HeroSpiritConfigCategory.Instance.Get(self.ClassId);
        }

        /// <summary>
        /// What the spirit gives to its chapter now: its card's Achieve once open, and StarAchieve
        /// per star; 0 while closed.
        /// </summary>
        public static int CalAchieve(this HeroSpiritEns self)
        {
            if (!self.IsActive)
            {
                return 0;
            }
            HeroSpiritConfig config = self.Config();
            return config == null ? 0 : config.Achieve + config.StarAchieve * self.Star;
        }

        /// <summary>
        /// The star the kept Achieve was worked out at (what the spirit added then, whatever its
        /// data holds now); the present star for a card without star achievement.
        /// </summary>
        public static int CalStar(this HeroSpiritEns self)
        {
            HeroSpiritConfig config = self.Config();
            if (config == null || config.StarAchieve <= 0)
            {
                return self.Star;
            }
            return (self.Achieve - config.Achieve) / config.StarAchieve;
        }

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
