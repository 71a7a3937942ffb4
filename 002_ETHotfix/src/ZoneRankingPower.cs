using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战区战力排行: the role's max power on the zone (the board the zone horn and the camp war's auto join read).
    /// </summary>
    class ZoneRankingPower : AZoneRankHandler
    {
        public override int Type => RankId.ZonePower;
        protected override int Period => TimePeriod.Forever;
    }

    /// <summary>
    /// 战区英雄战力排行: the role's best hero power on the zone.
    /// </summary>
    class ZoneRankingHeroPower : AZoneRankHandler
    {
        public override int Type => RankId.ZoneHeroPower;
        protected override int Period => TimePeriod.Forever;
    }
}
