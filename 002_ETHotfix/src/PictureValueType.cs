namespace ETHotfix
{
	/// <summary>
	/// The values a unit picture row adds.
	/// </summary>
	public enum PictureValueType
	{
		Hp = 1,
		Attack = 2,
		Defend = 3,
		Score = 4,
	}
}
