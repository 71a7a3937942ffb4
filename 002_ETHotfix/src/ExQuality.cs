namespace ETHotfix
{
	/// <summary>
	/// The extra quality grades of units.
	/// </summary>
	public enum ExQuality
	{
		None = 0,
		SSS = 1,
		SS = 2,
	}
}
