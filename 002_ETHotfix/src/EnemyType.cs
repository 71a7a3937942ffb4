namespace ETHotfix
{
	/// <summary>
	/// The kind of enemy a level holds (LevelConfig.EnemyType). Numbers guessed from the callers:
	/// only Normal and Boss are read.
	/// </summary>
	public enum EnemyType
	{
		Normal = 0,
		Boss = 1,
	}
}
