using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The emblem's refine (纹章精炼: its Level, by the refine rows) and the stigma's star-up and refund (圣痕:
	/// a key's main part one step up, by the cost rows of the main key).
	/// </summary>
	public static class EmblemEnsUpgradeExtension
	{
		/// <summary>
		/// Why the emblem can't be refined now (a tip key), or null: the refine row of the next level must
		/// exist and the player hold its item.
		/// </summary>
		public static string CheckEmblemRefine(this EmblemEns self, Player player)
		{
			var cfg = EmblemRefineConfigCategory.Instance.Get(self.Level + 1);
			if (cfg == null)
				return "Emblem_MaxLevel";
			if (player.GetItemNum(cfg.Item) < cfg.Amount)
				return "NotEnough_Item";
			return null;
		}

		public static void UpgradeEmblem(this EmblemEns self)
		{
			self.Level += 1;
		}

		/// <summary>
		/// The cost of raising the stigma one star: the cost row of its main key.
		/// </summary>
		public static EmblemCostConfig GetCostConfig(this EmblemEns self)
		{
			return EmblemCostConfigCategory.Instance.GetCostConfig(EmblemEnsExtension.GetMainKey(self.ClassId));
		}

		/// <summary>
		/// Why the stigma can't be starred up (a tip key), or null: a cost row for its main key, a copy no unit
		/// holds (unless the one starred up is worn, isEquip), ItemNum1 free copies of the material stigma (the
		/// one starred up not among them) and, with checkCost, ItemNum2 of the item.
		/// </summary>
		public static string CheckEmblemStar(this EmblemEns self, bool isEquip, bool checkCost)
		{
			var cost = self.GetCostConfig();
			if (cost == null)
				return "Emblem_MaxStar";
			if (!isEquip && self.GetAmount() < 1)
				return "Data_Error";
			var player = self.Domain.Player;
			var material = player.Emblems.Get(EmblemEnsExtension.BuildKey(cost.ItemId1, EmblemEnsExtension.GetSubKey(self.ClassId)));
			int need = cost.ItemNum1 + (material == self && !isEquip ? 1 : 0);
			if (material == null || material.GetAmount() < need)
				return "Emblem_NotEnough";
			if (checkCost && player.GetItemNum(cost.ItemId2) < cost.ItemNum2)
				return "NotEnough_Item";
			return null;
		}

		/// <summary>
		/// The refund row of the stigma's main key.
		/// </summary>
		public static EmblemBackConfig GetBackConfig(this EmblemEns self)
		{
			return EmblemBackConfigCategory.Instance.Get(EmblemEnsExtension.GetMainKey(self.ClassId));
		}

		/// <summary>
		/// Why the stigma can't go back (a tip key), or null: it has a refund row and stars above the first
		/// (main key 1460, where CMD_EMBLEM_BACK stops).
		/// </summary>
		public static string CheckEmblemBack(this EmblemEns self)
		{
			if (self.GetBackConfig() == null)
				return "Data_Error";
			if (EmblemEnsExtension.GetMainKey(self.ClassId) <= 1460)
				return "Emblem_Cant_Back";
			return null;
		}
	}
}
