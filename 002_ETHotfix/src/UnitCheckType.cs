namespace ETHotfix
{
	/// <summary>
	/// The checks a unit row can fail.
	/// </summary>
	public enum UnitCheckType
	{
		Disable = 1,
		Robot = 2,
	}
}
