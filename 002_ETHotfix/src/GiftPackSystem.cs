using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A pushed gift pack's rows: the offer it holds and the items of its custom slots.
	/// </summary>
	public static class GiftPackSystem
	{
		public static GiftPackConfig GetConfig(this GiftPack self)
		{
			return GiftPacksConfigCategory.Instance.Get(self.Type)?.GetCategory()?.Get(self.ConfigId);
		}

		/// <summary>
		/// The item of the pool chosen for the slot (slots count from 1), null for none chosen.
		/// </summary>
		public static BonusInfo GetCustomBonus(this GiftPack self, int slot)
		{
			int poolId = self.GetCustom(slot);
			return poolId > 0 ? GiftPacksPoolConfigCategory.Instance.Get(poolId)?.GetFirstBonus() : null;
		}

		/// <summary>
		/// Every custom slot of the offer has its pool chosen.
		/// </summary>
		public static bool CheckFillCustom(this GiftPack self)
		{
			int num = self.GetConfig().CustomNum;
			for (int i = 1; i <= num; i++)
			{
				if (self.GetCustom(i) <= 0)
					return false;
			}
			return true;
		}
	}

	public static class GiftPackContainerSystem
	{
		/// <summary>
		/// Pushes the offer as the type's pack from the start (now for 0) for the type's ExpireTime.
		/// </summary>
		public static GiftPack Add(this GiftPackContainer self, int type, GiftPackConfig config, long startTime)
		{
			int start = startTime > 0 ? (int)startTime : DateMgr.Game.Now;
			GiftPack pack = (GiftPack)self.New(type.ToString(), null);
			pack.ConfigId = config.Id;
			pack.StartTime = start;
			pack.ExpireTime = start + (int)GiftPacksConfigCategory.Instance.Get(type).ExpireTime;
			return pack;
		}
	}
}
