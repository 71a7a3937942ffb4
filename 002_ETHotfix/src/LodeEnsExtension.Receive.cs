using ETModel;

namespace ETHotfix
{
	public static partial class LodeEnsExtension
	{
		/// <summary>
		/// The hero set in one of the lode's three entry slots (0 for none).
		/// </summary>
		public static long GetEntryHero(this LodeEns self, int slot)
		{
			long[] heroes = self.EntryHero;
			return heroes != null && slot < heroes.Length ? heroes[slot] : 0;
		}

		/// <summary>
		/// Whether the entry slot is open: one slot a lode level (slot 0 from level 1), a guess.
		/// </summary>
		public static bool GetEntryHeroUnlcck(this LodeEns self, int slot)
		{
			return self.Level > slot;
		}

		/// <summary>
		/// The free receipts a day of a lode: the row's Free and the role's own additions ("LodeFreeCount",
		/// as GetLodePayCount adds "LodePayCount").
		/// </summary>
		public static int GetLodeFreeCount(Player player, int free)
		{
			return free + player.Role.GetProfitInt("LodeFreeCount");
		}

		/// <summary>
		/// The diamonds of the lode's next paid receipt of the day.
		/// </summary>
		public static int GetPayCost(this LodeEns self)
		{
			return self.GetPayCost(self.PayReceiveCount);
		}

		/// <summary>
		/// The diamonds of a paid receipt (the times-th of the day): the row's Cost, each alike (a guess).
		/// </summary>
		public static int GetPayCost(this LodeEns self, int times)
		{
			return LodesConfigCategory.Instance.Get(self.ID)?.Cost ?? 0;
		}

		/// <summary>
		/// Gives count receipts of the lode: the output of the row of its level, count times.
		/// </summary>
		public static void ReceiveBonus(this LodeEns self, int count = 1)
		{
			LodeLevelConfig config = self.GetLodeConfig(self.Level);
			if (config == null || count <= 0 || config.ReceiveItem <= 0)
			{
				return;
			}
			self.Domain.GiveBonus(config.ReceiveItem, config.ReceiveNum * count, "矿脉领取");
		}
	}
}
