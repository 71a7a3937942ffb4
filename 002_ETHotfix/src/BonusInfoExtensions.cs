/*
 * Extension methods that fill a BonusInfos, sending each reward either to a per-type total or to a
 * per-class entry. Add routes by ItemType and, for other types, by the configured type of the
 * item's classId. AddAsItem instead resolves a classId from the type when none is given. Every
 * method returns the same BonusInfos so calls can be chained.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static class BonusInfoExtensions
	{
		public static BonusInfos Add(this BonusInfos infos, ItemType type, int amount, int classId, long seed = 0)
		{
			//先检查 Type。在分配到道具，武将，箱子中
			if (type == ItemType.GoldName || type == ItemType.Diamond || type == ItemType.Energy || type == ItemType.Exp)
				infos.AddToType(type, amount);
			else if (type == ItemType.Items || type == ItemType.Heroes || type == ItemType.Chip)
				infos.AddToClass(type, classId, amount, seed);
			else
			{
				// Any type outside the two groups above is resolved through the item table by
				// classId.
				AddToItems(infos, type, classId, amount, seed);
			}
			return infos;
		}

		private static void AddToItems(this BonusInfos infos, ItemType type, int classId, int amount, long seed = 0)
		{
			var itemType = ItemConfigCategory.Instance.GetItemType(classId);
			//物品对应货币类型时按类型添加，否则保持原样
			if (ItemType.Diamond.Is(itemType) || ItemType.GoldName.Is(itemType)
				|| ItemType.Exp.Is(itemType) || ItemType.Energy.Is(itemType))
			{
				// An item whose configured type is a currency is counted under that currency type,
				// not under its classId.
				infos.AddToType(itemType, amount);
			}
			else
				infos.AddToClass(type, classId, amount, seed);
		}
        public static BonusInfos Add(this BonusInfos infos, BonusInfo bonus)
        {
            return Add(infos, bonus.Type, bonus.Amount, bonus.ClassId, bonus.Seed);
        }

        public static BonusInfos Add(this BonusInfos infos, IList<BonusInfo> bonusList)
        {
            // Unlike the AddAsItem list overload, this one does not check bonusList for null.
            foreach (BonusInfo bonus in bonusList)
            {
                Add(infos, bonus.Type, bonus.Amount, bonus.ClassId, bonus.Seed);
            }
            return infos;
        }
        /// <summary>
        /// 统一为道具模式进行绑定
        /// </summary>
        public static BonusInfos AddAsItem(this BonusInfos infos, BonusInfo bonus)
        {
            int classId = bonus.ClassId;
            // A classId of zero or less is looked up from the bonus type; if that also gives zero
            // or less, the amount goes to the type total.
            if (classId <= 0)
                classId = ItemConfigCategory.Instance.ItemType2ID(bonus.Type);
            if (classId <= 0)
                infos.AddToType(bonus.Type, bonus.Amount);
            else
                infos.AddToClass(bonus.Type, classId, bonus.Amount, bonus.Seed);
            return infos;
        }

        public static BonusInfos AddAsItem(this BonusInfos infos, List<BonusInfo> bonusList)
        {
            if (bonusList != null)
            {
                foreach (BonusInfo bonus in bonusList)
                {
                    AddAsItem(infos, bonus);
                }
            }
            return infos;
        }
    }
}
