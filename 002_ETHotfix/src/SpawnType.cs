namespace ETHotfix
{
	/// <summary>
	/// What a model row spawns.
	/// </summary>
	public enum SpawnType
	{
		None = 0,
		Model = 1,
		Unit = 2,
		Battle = 3,
	}
}
