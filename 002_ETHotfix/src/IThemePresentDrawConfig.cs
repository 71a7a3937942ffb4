namespace ETHotfix
{
	/// <summary>
	/// A present draw row: the item its draws cost.
	/// </summary>
	public interface IThemePresentDrawConfig
	{
		int DrawItem { get; }
	}
}
