using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ItemConfigCategory : ACategory<ItemConfig>
	{
		public static ItemConfigCategory Instance;

		private readonly Dictionary<ItemType, List<int>> m_TypeItems = new Dictionary<ItemType, List<int>>();

		public override void EndInit()
		{
			base.EndInit();
			m_TypeItems.Clear();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				ItemType type = dict[id].ItemType;
				if (!m_TypeItems.TryGetValue(type, out var items))
				{
					m_TypeItems[type] = items = new List<int>();
				}
				items.Add(id);
			}
			Instance = this;
		}

		/// <summary>
		/// The type of an item, None for an unknown id.
		/// </summary>
		public ItemType GetItemType(int id)
		{
			return Get(id)?.ItemType ?? ItemType.None;
		}

		/// <summary>
		/// The quality of an item, 0 for an unknown id.
		/// </summary>
		public Quality GetItemQuality(int id)
		{
			return (Quality)(Get(id)?.Quality ?? 0);
		}

		/// <summary>
		/// The items of a type, in Id order (empty for none).
		/// </summary>
		public List<int> GetItemsByType(ItemType type)
		{
			return m_TypeItems.TryGetValue(type, out var items) ? new List<int>(items) : new List<int>();
		}

		/// <summary>
		/// The items of a type and quality, in Id order.
		/// </summary>
		public List<int> GetItemsByQualityType(ItemType type, Quality quality)
		{
			return GetItemsByType(type).FindAll(id => dict[id].Quality == (int)quality);
		}

		/// <summary>
		/// The equip type of an item as a flag of its ChildType (ChildType 2 gives 4), None for an
		/// unknown id.
		/// </summary>
		public EquipType GetEquipType(int id)
		{
			ItemConfig config = Get(id);
			return config == null ? EquipType.None : (EquipType)(1 << config.ChildType);
		}

		/// <summary>
		/// The equip item of a slot (its ChildType, log2 of the equip type) at a quality: the lowest
		/// Id, 0 for none.
		/// </summary>
		public int GetHeroEquip(int childType, Quality quality)
		{
			return GetItemsByType(ItemType.Equip).Find(id => dict[id].ChildType == childType && dict[id].Quality == (int)quality);
		}

		/// <summary>
		/// The kind of a chip item (its ChildType), 0 for an unknown id.
		/// </summary>
		public ChipType GetChipType(int id)
		{
			return (ChipType)(Get(id)?.ChildType ?? 0);
		}

		/// <summary>
		/// The soul stone of a race (a soul stone's ChildType is its race, as UseSoulStone reads it)
		/// at a quality: the lowest Id, 0 for none.
		/// </summary>
		public int GetRaceSoulStone(UnitRace race, Quality quality)
		{
			return GetItemsByType(ItemType.SoulStone).Find(id => dict[id].ChildType == (int)race && dict[id].Quality == (int)quality);
		}

		/// <summary>
		/// A random soul stone of the Dimming race at Orange quality (the orange chip of the Dimming
		/// race draw), each weighing the same; 0 for none.
		/// </summary>
		public int GetRandomDimmingSoulStone(RandomX random)
		{
			List<int> stones = GetItemsByType(ItemType.SoulStone).FindAll(id => dict[id].ChildType == (int)UnitRace.Dimming && dict[id].Quality == (int)Quality.Orange);
			return stones.Count == 0 ? 0 : stones[random.Next(stones.Count)];
		}

		/// <summary>
		/// The shape chips of a quality: the Pieces items that compose into a Shape item, in Id order.
		/// </summary>
		public List<int> GetShapeChipList(Quality quality)
		{
			return GetItemsByType(ItemType.Pieces).FindAll(id => dict[id].Quality == (int)quality && GetItemType(dict[id].Compound) == ItemType.Shape);
		}

		/// <summary>
		/// Whether an item is a quality-up material (a card standing for a hero of its race and
		/// quality in a unit's quality-up). The item type is guessed: ItemType.Card.
		/// </summary>
		public bool IsUnitQualityUpItem(int id)
		{
			return GetItemType(id) == ItemType.Card;
		}

		/// <summary>
		/// The quality-up material of a race at a quality: the lowest Id, 0 for none.
		/// </summary>
		public int GetUnitQualityItemByRaceAndQuality(UnitRace race, Quality quality)
		{
			return GetItemsByType(ItemType.Card).Find(id => dict[id].GetUnitQualityUpItemRace() == race && dict[id].Quality == (int)quality);
		}

		/// <summary>
		/// Opens amount of a random item (a dice group or pool): each one a pick from the box group of
		/// the item's Id (BoxConfig Type), by Weight when its RateType is 1, else each row as likely.
		/// Gives item id to count, empty for an unknown or disabled group, and for a group behind an
		/// unlock (its UnlockKind) when unlocked is false (the callers pass whether the role's slot
		/// for it is open; the reading is guessed from them).
		/// </summary>
		public Dictionary<int, int> GetRandomItems(ItemConfig config, int amount, RandomX random, bool unlocked)
		{
			var result = new Dictionary<int, int>();
			BoxGroupConfig group = BoxConfigCategory.Instance.GetConfig(config.Id);
			if (group == null || group.Disable || (group.UnlockKind > 0 && !unlocked))
				return result;
			random = random ?? RandomX.I;
			List<BoxConfig> rows = group.GetItems();
			for (int i = 0; i < amount; i++)
			{
				BoxConfig row = group.RateType == 1 ? random.Select(rows, r => r.Weight) : random.SelectItem(rows);
				if (row == null)
					break;
				result[row.ClassId] = result.TryGetValue(row.ClassId, out int count) ? count + row.Amount : row.Amount;
			}
			return result;
		}

		/// <summary>
		/// The item that stands for a type (Diamond, Gold...): its lowest Id, 0 for none.
		/// </summary>
		public int ItemType2ID(ItemType type)
		{
			return m_TypeItems.TryGetValue(type, out var items) && items.Count > 0 ? items[0] : 0;
		}
	}
}
