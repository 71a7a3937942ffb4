using ETModel;

namespace ETHotfix
{
	public partial class ShopsConfigCategory
	{
		/// <summary>
		/// Opens for the role each shop that the unlock kind unlocks (its Unlock), through the shop's
		/// handler, which checks the unlock and whether the role has the shop already.
		/// </summary>
		public void TryUnlock(Role role, int unlockKind)
		{
			var handlers = SingleComponent<ShopComponent>.Instance.Handlers;
			foreach (ShopsConfig config in Values)
			{
				if (config.Unlock == unlockKind && handlers.TryGetValue(config.Id, out IShopHandler handler))
				{
					handler.TryStart(role);
				}
			}
		}
	}
}
