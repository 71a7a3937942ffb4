namespace ETModel
{
	/// <summary>
	/// A player of the dan season: its score and its losses in a row as attacker.
	/// </summary>
	public class ZoneDanMember : AGameplayEntity
	{
		public ZoneDanMember(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}

		public string Guid => m_Index;

		// The keys are guessed.
		public int Score
		{
			get => GetInt("p1");
			set => SetInt("p1", value);
		}

		public int Defeat
		{
			get => GetInt("p2");
			set => SetInt("p2", value);
		}
	}
}
