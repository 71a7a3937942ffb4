using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The reward tiers of an activity or theme row that sells a privilege (VIP): the full reward
	/// (GetBonusInfos, BonusId/BonusNum) goes to a holder of the privilege; the basic part
	/// (BasicBonusId/BasicBonusNum, column names guessed) to anyone; a holder who took the basic
	/// part first gets the rest (GetVipBonusInfos). Also the sale window of a row's second product.
	/// </summary>
	public static class ConfigBonusExtension
	{
		/// <summary>
		/// The reward a claim of the row gives: its full reward.
		/// </summary>
		public static List<BonusInfo> GetFinalBonusInfos(this IConfig self)
		{
			return self.GetBonusInfos();
		}

		/// <summary>
		/// The basic part, from BasicBonusId1/BasicBonusNum1, ... (as IConfig reads BonusIdn).
		/// </summary>
		public static List<BonusInfo> GetBasicBonusInfo(this IConfig self)
		{
			var list = new List<BonusInfo>();
			DData data = self.DB;
			for (int i = 1; data != null && data.ContainsKey("BasicBonusId" + i); ++i)
			{
				int classId = data.QueryInt("BasicBonusId" + i);
				int amount = data.QueryInt("BasicBonusNum" + i);
				if (classId > 0 && amount > 0)
				{
					list.Add(BonusInfo.Build(classId, amount));
				}
			}
			return list;
		}

		/// <summary>
		/// The full reward less the basic part (by item), for a holder who already took the basic part.
		/// </summary>
		public static List<BonusInfo> GetVipBonusInfos(this IConfig self)
		{
			var basic = new Dictionary<int, int>();
			foreach (var info in self.GetBasicBonusInfo())
			{
				basic.TryGetValue(info.ClassId, out int n);
				basic[info.ClassId] = n + info.Amount;
			}
			var list = new List<BonusInfo>();
			foreach (var info in self.GetBonusInfos())
			{
				basic.TryGetValue(info.ClassId, out int taken);
				int amount = info.Amount - taken;
				basic[info.ClassId] = taken > info.Amount ? taken - info.Amount : 0;
				if (amount > 0)
				{
					list.Add(BonusInfo.Build(info.ClassId, amount));
				}
			}
			return list;
		}

		/// <summary>
		/// The row's second product may be bought: within SaleStart..SaleEnd (yyyyMMddHHmmss, as
		/// ChainTimer.SetTime reads; column names guessed); an empty bound does not limit.
		/// </summary>
		public static bool IsInSale(IConfig self)
		{
			DData data = self.DB;
			string start = data?.QueryString("SaleStart");
			string end = data?.QueryString("SaleEnd");
			long now = DateMgr.Game.Now;
			if (!string.IsNullOrEmpty(start) && now < DateMgr.Game.GetTime(start))
			{
				return false;
			}
			return string.IsNullOrEmpty(end) || now < DateMgr.Game.GetTime(end);
		}

		/// <summary>
		/// The items chosen for the custom slots of tier no of a custom gift (one per pool of the
		/// row's Custom), empty for another theme.
		/// </summary>
		public static List<BonusInfo> GetCustomBonusInfos(this ThemeConfig self, Theme theme, int no)
		{
			var list = new List<BonusInfo>();
			if (theme is ThemeCustomGift gift && self.Custom != null)
			{
				for (int slot = 1; slot <= self.Custom.Length; slot++)
				{
					int poolId = gift.GetCustom(no, slot);
					BonusInfo info = poolId > 0 ? GiftPacksPoolConfigCategory.Instance.Get(poolId)?.GetFirstBonus() : null;
					if (info != null)
					{
						list.Add(info);
					}
				}
			}
			return list;
		}
	}
}
