/*
 * Remnant shop handler: base buying, plus weekly task 2003 progress by the bought count.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 遗物商店
	/// </summary>
	public class Shop_Remnant : AShopHandler
	{
		public Shop_Remnant(ShopsConfig config) : base(config)
		{
		}

		protected override void AddTaskProg(Role role, int num)
		{
			base.AddTaskProg(role, num);
			role.AddWeeklyTaskProg(2003, num);
		}
	}
}
