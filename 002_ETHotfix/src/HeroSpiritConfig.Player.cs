using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rest of HeroSpiritConfig: what opening or raising a card (or awakening a skill node)
	/// needs of the player's plan, as the hero spirit commands check it.
	/// </summary>
	public partial class HeroSpiritConfig
	{
		// The hero spirit shop (HeroSpiritContainerExtension.TryBuyShop buys the missing items there).
	// The error keys HeroSpirit_ChapterLock and HeroSpirit_MaxStar are guessed.
		private const int SpiritShop = 25;

		/// <summary>
		/// Why the card can't be opened or raised one star in the plan, or null: its chapter locked,
		/// its top star reached, or an item of Needs missing from the plan. With isQuick a missing
		/// item the spirit shop sells gives HeroSpirit_Need_Shop, which the caller buys first.
		/// </summary>
		public string IsSatisfy(Player player, int plan, bool isQuick)
		{
			HeroSpiritContainer container = player.HeroSpiritContainer;
			if (!container.IsChapterUnlock(plan, Chapter))
			{
				return "HeroSpirit_ChapterLock";
			}
			HeroSpiritEns ens = container.GetEns(plan, Id);
			if (ens != null && ens.IsActive && ens.Star >= Star)
			{
				return "HeroSpirit_MaxStar";
			}
			string err = null;
			foreach (int need in Needs)
			{
				if (player.HeroSpiritInfo.GetPlanItemRemain(plan, need) > 0)
				{
					continue;
				}
				if (!isQuick || !IsSoldInShop(player, need))
				{
					return "NotEnough_Item";
				}
				err = "HeroSpirit_Need_Shop";
			}
			return err;
		}

		/// <summary>
		/// How many steps (opening counts as one, then one per star) the plan's items allow, at most
		/// to the top star and within canUpdate of chapter achievement.
		/// </summary>
		public int GetMaxUpdateStar(Player player, int plan, int canUpdate)
		{
			HeroSpiritContainer container = player.HeroSpiritContainer;
			if (!container.IsChapterUnlock(plan, Chapter))
			{
				return 0;
			}
			HeroSpiritEns ens = container.GetEns(plan, Id);
			bool active = ens != null && ens.IsActive;
			int count = (active ? Star - ens.Star : Star + 1);
			foreach (int need in Needs)
			{
				count = System.Math.Min(count, player.HeroSpiritInfo.GetPlanItemRemain(plan, need));
			}
			int steps = 0;
			for (int i = 0; i < count; i++)
			{
				int cost = !active && i == 0 ? Achieve : StarAchieve;
				if (cost > canUpdate)
				{
					break;
				}
				canUpdate -= cost;
				steps++;
			}
			return steps;
		}

		/// <summary>
		/// Why the skill node can't be awakened (or raised) in the plan, or null: not a skill node,
		/// its chapter locked, or its top star reached. The awakening's item cost is checked by the caller.
		/// </summary>
		public string IsSatisfySkill(HeroSpiritContainer container, int plan)
		{
			if (!IsSkill())
			{
				return "Data_Error";
			}
			if (!container.IsChapterUnlock(plan, Chapter))
			{
				return "HeroSpirit_ChapterLock";
			}
			HeroSpiritEns ens = container.GetEns(plan, Id);
			if (ens != null && ens.Star >= Star)
			{
				return "HeroSpirit_MaxStar";
			}
			return null;
		}

		private static bool IsSoldInShop(Player player, int item)
		{
			PlayShop shop = player.Shops.Get(SpiritShop);
			if (shop?.ShopItems == null)
			{
				return false;
			}
			foreach (var kv in shop.ShopItems)
			{
				if (kv.Value is DData goods && goods.QueryInt("item", 0) == item)
				{
					return true;
				}
			}
			return false;
		}
	}
}
