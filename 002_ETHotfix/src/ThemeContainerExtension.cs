using ETModel;

namespace ETHotfix
{
    public static class ThemeContainerExtension
    {
        /// <summary>
        /// The day's reset of the role's themes: the day-scoped counts the themes keep (the hero
        /// draw's daily draws). Values the themes work out from the role's day need no reset.
        /// </summary>
        public static void UpdateDaily(this ThemeContainer self)
        {
            foreach (Theme theme in self.Values)
            {
                if (theme is ThemeHeroDraw heroDraw)
                {
                    heroDraw.DailyDrawTimes = 0;
                }
            }
        }
    }
}
