using ETModel;

namespace ETHotfix
{
	public static partial class ShopComponentSystem
	{
		/// <summary>
		/// Drops the shop handlers before they are built again (LoadHandler).
		/// </summary>
		public static void Unload(this ShopComponent self)
		{
			self.Handlers.Clear();
		}
	}
}
