/*
 * Ranks tower progress by race: the base class ranks type 12 for race 1, and five subclasses
 * override only Type and Race, covering races 2 to 6 as types 13 to 17.
 */
namespace ETHotfix
{
    /// <summary>
    /// 种族塔
    /// </summary>
    public class RankingRaceTower : ARankHandler
    {
        public override int Type => 12;

        protected override int Period => 99;

        protected virtual int Race => 1;

        protected override long GetUnlockScore(ETModel.Role role)
        {
            // The unlock score is the role's record 1516 for this class's Race, so each subclass
            // reads its own race's record.
            return role.GetRecord(1516, Race);
        }
    }

    public class RankingRace2Tower : RankingRaceTower
    {
        public override int Type => 13;

        protected override int Race => 2;
    }

    public class RankingRace3Tower : RankingRaceTower
    {
        public override int Type => 14;

        protected override int Race => 3;
    }

    public class RankingRace4Tower : RankingRaceTower
    {
        public override int Type => 15;

        protected override int Race => 4;
    }

    public class RankingRace5Tower : RankingRaceTower
    {
        public override int Type => 16;

        protected override int Race => 5;
    }

    public class RankingRace6Tower : RankingRaceTower
    {
        public override int Type => 17;

        protected override int Race => 6;
    }
}
