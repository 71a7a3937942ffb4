/*
 * Shop handler that adds the bought count to the role's camp-war shop buy total after a successful
 * base purchase.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 冠军贸易所
	/// </summary>
	public class Theme_CampWarTrade : AThemeHandler
	{
		private static bool IsEnabled => false;
		public override string DoShop(Role role, int no, int num = 1)
		{
			// IsEnabled is the constant false, so every purchase returns NotOpen.
			if (!IsEnabled)
			{
				return "NotOpen";
			}

			var error = base.DoShop(role, no, num);
			if (error != null)
			{
				return error;
			}

			role.CampWarInfo.ShopBuyTimes += num;
			return null;
		}
	}
}
