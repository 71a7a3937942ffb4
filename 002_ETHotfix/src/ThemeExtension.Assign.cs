using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 分配结算：自上次结算（BalanceTime）起，所派至宝（Normal，按等级）与契物（Thrones，按星级）每分钟累计到
		/// BalanceValue，再把 BalanceTime 移到现在；至宝升级、契物升星前先结算，已过的时间按旧等级算
		/// （ThemeComponentSystem.AssignBalance）
		/// </summary>
		public static void Balance(this ThemeAssign self)
		{
			long now = DateMgr.Game.Now;
			// 首次结算只记起点（同 TimeFactory 的 zeroIsNow）
			if (self.BalanceTime <= 0 || now <= self.BalanceTime)
			{
				self.BalanceTime = now;
				return;
			}
			// Guessed from the callers: a point per level (relic) or star (throne) for each whole minute; the rest of a minute carries over.
			int rate = 0;
			Role role = self.Domain;
			if (self.Normal != null)
			{
				foreach (int classId in self.Normal)
				{
					rate += role.GetRelic(classId)?.Level ?? 0;
				}
			}
			if (self.Thrones != null)
			{
				foreach (int classId in self.Thrones)
				{
					rate += role.Thrones.Get(classId)?.Star ?? 0;
				}
			}
			long minutes = (now - self.BalanceTime) / 60;
			if (minutes <= 0)
			{
				return;
			}
			self.BalanceValue += (int)(minutes * rate);
			self.BalanceTime += minutes * 60;
		}
	}
}
