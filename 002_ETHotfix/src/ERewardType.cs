namespace ETHotfix
{
	/// <summary>
	/// The kinds of maze reward rows, as their RewardType column gives them.
	/// </summary>
	public enum ERewardType
	{
		Main = 1,
		Special = 2,
	}
}
