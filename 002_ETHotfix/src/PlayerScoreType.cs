namespace ETHotfix
{
	/// <summary>
	/// The kinds of PlayerCompareConfig rows (their Type column). The numbers are guessed: only
	/// PlayerCompareConfigCategory names them.
	/// </summary>
	public enum PlayerScoreType
	{
		Hero = 1,
		HeroItem = 2,
		HeroHoly = 3,
		Emblem = 4,
		Throne = 5,
		Collections = 6,
		ArkLab = 7,
		Zodiac = 8,
		Drone = 9,
		WorldTree = 10,
		EngramForgeItem = 11,
	}
}
