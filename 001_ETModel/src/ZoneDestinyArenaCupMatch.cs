namespace ETModel
{
	/// <summary>
	/// One vote match of the cup season, kept under its round: the member numbers one may vote
	/// for (p9) and, once the season is settled, the top three (p10).
	/// </summary>
	public class ZoneDestinyArenaCupMatch : AGameplayEntity
	{
		public ZoneDestinyArenaCupMatch(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		public string Index => m_Index;

		public int[] CandidateNos
		{
			get => GetIntArray("p9");
			set => Set("p9", value);
		}

		public int[] Top3Nos
		{
			get => GetIntArray("p10");
			set => Set("p10", value);
		}
	}
}
