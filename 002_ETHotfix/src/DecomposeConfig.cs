using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the rows that decompose into an item: DItem, DItemNum of it.
	/// </summary>
	public class DecomposeConfig : IConfig
	{
		public virtual int DItem { get; protected set; }
		public virtual int DItemNum { get; protected set; }
	}
}
