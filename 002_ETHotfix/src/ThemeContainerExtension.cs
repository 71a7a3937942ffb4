using ETModel;

namespace ETHotfix
{
    public static class ThemeContainerExtension
    {
        /// <summary>
        /// The day's reset of the role's themes: the day-scoped counts the themes keep (the hero
        /// draw's daily draws, the mini-games' plays, bought plays and daily scores). Values the
        /// themes work out from the role's day need no reset.
        /// </summary>
        public static void UpdateDaily(this ThemeContainer self)
        {
            foreach (Theme theme in self.Values)
            {
                switch (theme)
                {
                    case ThemeHeroDraw heroDraw: heroDraw.DailyDrawTimes = 0; break;
                    case ThemeJumpMapGame t: t.JoinTimes = t.BuyTimes = t.DailyScore1 = t.DailyScore2 = t.DailyScore3 = 0; break;
                    case ThemeMergeBigWatermelon t: t.JoinTimes = t.BuyTimes = t.DailyScore1 = t.DailyScore2 = t.DailyScore3 = 0; break;
                    case YummySynthesis t: t.JoinTimes = t.BuyTimes = t.DailyScore1 = t.DailyScore2 = t.DailyScore3 = 0; break;
                    case BubbleDragon t: t.JoinTimes = t.BuyTimes = t.DailyScore1 = t.DailyScore2 = t.DailyScore3 = 0; break;
                    case DodgeBall t: t.JoinTimes = t.BuyTimes = t.DailyScore = 0; break;
                    case PaperKite t: t.JoinTimes = t.BuyTimes = t.DailyScore = 0; break;
                    case YummyFlappy t: t.JoinTimes = t.BuyTimes = t.DailyScore = 0; break;
                    case ValentineQuestion t: t.JoinTimes = t.BuyTimes = t.DailyScore = 0; break;
                    case MidAutumnStack t: t.JoinTimes = t.BuyTimes = t.DailyScore = 0; break;
                    case CarnivalCard t: t.JoinTimes = t.BuyTimes = t.DailyScore = 0; break;
                }
            }
        }
    }
}
