using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 魔渊鏖战 (VoidClashBattle) members ThemeComponentSystem.VoidClashBattle.cs calls that no file holds.
	/// Guessed where no file shows the rule: a stage fights its route at the route's own record (GetVoidClashNewLevel),
	/// the score task counts the rank score (GetVoidClashMaxScore) against the task's Cond, and a shop row's limit
	/// (Cond, none when IsNoLimit) counts this period's buys plus the buys carried in (totalBuyTime).
	/// </summary>
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 魔渊鏖战 12:00-14:00 不开战（游戏时间加 offset 秒）
		/// </summary>
		public static bool IsVoidClashBattleForbiddenTime(int offset)
		{
			long now = DateMgr.Game.Now + offset;
			long second = now - DateMgr.Game.GetDayStartTime(now);
			return second >= 12 * 3600 && second < 14 * 3600;
		}

		public static (int, int) GetVoidClashNewBattleLevel(this VoidClashBattle self, int stage, int index)
		{
			return self.GetVoidClashNewLevel(index);
		}

		public static string VoidClashCheckShop(this VoidClashBattle self, Role role, int no, int num, int totalBuyTime)
		{
			var config = self.GetCategory()?.Get(no);
			if (config == null || num <= 0)
			{
				return ErrorCode.Data_Error;
			}
			if (!config.IsNoLimit() && self.GetQuantity(no) + totalBuyTime + num > config.Cond)
			{
				return "Activity_ShopLimit";
			}
			for (int i = 0; i < config.CostItems.Length && i < config.CostNums.Length; i++)
			{
				string error = role.CheckCostX(config.CostItems[i], config.CostNums[i] * num);
				if (error != null)
				{
					return error;
				}
			}
			return null;
		}

		public static int GetTaskProgValue(this VoidClashBattle self, int taskId)
		{
			return self.GetTaskProgress(taskId);
		}

		public static (int, int) GetScoreTaskProg(this VoidClashBattle self)
		{
			return (self.GetVoidClashMaxScore(), 0);
		}

		public static int GetVoidClashTaskCond(this VoidClashBattle self, ThemeTaskConfig task)
		{
			return task.Cond;
		}
	}
}
