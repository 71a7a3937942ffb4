using System;
using ETModel;

namespace ETHotfix
{
    public static class PartSyntgesisConfigCategoryExtension
    {
        /// <summary>
        /// How many syntheses of the row the player can make from that part: each takes NeedPart of
        /// its pieces and NeedItemValue of NeedItem (gold, diamonds or an item), as
        /// PlayerExtension.PartSyntgesis spends them.
        /// </summary>
        public static int GetMaxSynthesCount(this PartSyntgesisConfigCategory self, PartSyntgesisConfig config, long unitIId, Player player)
        {
            UnitEns unit = player.GetUnit(unitIId);
            if (unit == null || config.NeedPart <= 0)
            {
                return 0;
            }

            long count = unit.Num / config.NeedPart;
            if (config.NeedItemValue > 0)
            {
                long have;
                switch (config.NeedItem)
                {
                    case NumericType.Gold:
                        have = player.Role.Profile.Gold;
                        break;
                    case NumericType.Diamond:
                        have = player.Role.Profile.Diamond;
                        break;
                    default:
                        have = player.Role.GetItemNum(config.NeedItem);
                        break;
                }
                count = Math.Min(count, have / config.NeedItemValue);
            }
            return (int)count;
        }
    }
}
