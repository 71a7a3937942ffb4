/*
 * Opens a shop for a role the first time. If the shop is enabled and unlocked, it stores the
 * handler's starting data under its Index and runs a forced, free refresh to stock it.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static class ShopHandlerExtensions
	{
		public static void TryStart(this IShopHandler self, Role role)
		{
			if (!role.HasShop(self.ID))
			{
				var config = ShopsConfigCategory.Instance.Get(self.ID);
				if (config.Disable || !role.Player.IsUnlock(config.Unlock))
				{
					return;
				}
				role.Shops.New(self.Index, self.Export());
				ShopComponent.Instance.SHOP_REFRESH(role, new DData("id", self.ID), true);
			}
		}
	}
}
