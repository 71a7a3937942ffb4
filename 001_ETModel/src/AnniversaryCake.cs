/*
 * Cake draw theme that ranks players by completed layers, ProgValue2 / 20 using integer division,
 * so a value of 45 gives 2.
 */
namespace ETModel
{
    public class AnniversaryCake : MarketStarDraw
	{
		public const int PerLayer = 20;

		public AnniversaryCake(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}

		public int Layer { get => ProgValue2 / PerLayer; }

		public override int RankScore { get => Layer; }
	}
}
