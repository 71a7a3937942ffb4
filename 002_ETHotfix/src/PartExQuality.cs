namespace ETHotfix
{
	/// <summary>
	/// The quality grades of extended parts.
	/// </summary>
	public enum PartExQuality
	{
		None = 0,
	}
}
