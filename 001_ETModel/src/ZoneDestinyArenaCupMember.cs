namespace ETModel
{
	/// <summary>
	/// 命运竞技杯赛选手: one player of the cup season, kept under its guid: its number in the cup,
	/// its cup score and win streak, its current opponent (encoded by the cup system) and the
	/// snapshot of its teams.
	/// </summary>
	public class ZoneDestinyArenaCupMember : AGameplayEntity
	{
		public ZoneDestinyArenaCupMember(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		public string Guid => m_Index;

		public int No
		{
			get => GetInt("p1");	// key guessed
			set => SetInt("p1", value);
		}

		public int Score
		{
			get => GetInt("p2");	// key guessed
			set => SetInt("p2", value);
		}

		public int WinTimes
		{
			get => GetInt("p3");	// key guessed
			set => CompareSetInt("p3", value);
		}

		public int Opponent
		{
			get => GetInt("p4");	// key guessed
			set => CompareSetInt("p4", value);
		}

		public DData Team
		{
			get => GetData("p5");	// key guessed
			set => SetData("p5", value);
		}
	}
}
