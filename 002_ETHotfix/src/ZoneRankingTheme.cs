using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主题跨服排行: the base of the cross-server boards of themes. They are Limited boards dated by
    /// the theme's own rank start time, which callers pass as the rank date (as AreaRankingTheme).
    /// </summary>
    public abstract class ZoneRankingTheme : AZoneRankHandler
    {
        protected override long GetLimitedStartTime(int subType, long time)
        {
            return time;
        }
    }
}
