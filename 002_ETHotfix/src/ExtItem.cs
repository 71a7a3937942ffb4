namespace ETHotfix
{
	/// <summary>
	/// An extra item a level gives on passing it: the item and how many.
	/// </summary>
	public class ExtItem
	{
		public int ItemId;
		public int Amount;
	}
}
