/*
 * Boss theme that adds a camp, a join stage and a round score under keys p10 to p12. Ranking uses
 * the round score in place of the base's score.
 */
namespace ETModel
{
	public class AnniversaryGame : ThemeBoss
	{
		public const int CampCount = 4;

		public int Camp
        {
			get => GetInt("p10");
			set => SetInt("p10", value);
        }

		public int JoinStage
        {
			get => GetInt("p11");
			set => SetInt("p11", value);
        }

		public int RoundScore
        {
			get => GetInt("p12");
			set => SetInt("p12", value);
		}

		public AnniversaryGame(DContainer container, string index, DData db) : base(container, index, db)
		{
		}

		public override int RankScore { get => RoundScore; }
	}
}
