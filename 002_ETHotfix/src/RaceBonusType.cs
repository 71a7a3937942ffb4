namespace ETHotfix
{
	/// <summary>
	/// The kinds of race bonus rows.
	/// </summary>
	public enum RaceBonusType
	{
		Normal = 1,
		DemigodDarkin = 2,
		First = 3,
	}
}
