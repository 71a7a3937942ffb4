/*
 * Raises a unit's awaken level by one in response to a client command. It rejects the request
 * unless the unit, the next level's awaken config and the per-hero awaken config all exist and the
 * unit's quality is high enough. It then checks every item cost before anything is spent, and
 * consumes a sacrificial hero if the config requires one. After that it deducts the items and
 * increments Awaken. Finally it logs the change, offers a gift pack, records a task and refreshes
 * awaken effects on the unit and on any unit linked to it.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    ///英雄觉醒
    /// </summary>
    public class CMD_UNIT_AWAKEN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2033;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            UnitEns unit = player.GetUnit(iid);
            if (unit == null || !UnitAwakenHeroConfigCategory.Instance.HaveAwakenData(unit.UnitId))
            {
                return ResponseUtil.CommonError("Awaken_NotCanAwaken");
            }

            int awaken = unit.Awaken;
            // The general config is keyed by the level being reached, so a unit at awaken 2 reads
            // config 3; the hero-specific config is looked up from the current level. If either is
            // missing, the request is rejected.
            UnitAwakenConfig config = UnitAwakenConfigCategory.Instance.Get(awaken + 1);
            UnitAwakenHeroConfig currAwakenConfig = UnitAwakenHeroConfigCategory.Instance.GetNextCongfig(unit.UnitId, awaken);
            if(config == null || currAwakenConfig == null)
            {
                return ResponseUtil.CommonError("Awaken_NotCanAwaken");
            }
            // A unit whose quality ranks below the config's required quality cannot awaken.
            if(unit.Quality.IsQualitySmaller(config.Quality))
            {
                return ResponseUtil.CommonError("Awaken_NotCanAwaken");
            }
            // Collects up to four cost slots keyed by item id, and a slot id of 0 means the slot
            // is unused. Dictionary.Add throws if two slots name the same item id.
            Dictionary<int, int> items = new Dictionary<int, int>();
            if (config.Item1 != 0)
            {
                items.Add(config.Item1, config.ItemValue1);
            }
            if (config.Item2 != 0)
            {
                items.Add(config.Item2, config.ItemValue2);
            }
            if (config.Item3 != 0)
            {
                items.Add(config.Item3, config.ItemValue3);
            }
            if (config.Item4 != 0)
            {
                items.Add(config.Item4, config.ItemValue4);
            }
            // This pass only checks stock and returns on the first short item, so nothing has been
            // spent or consumed yet. The item type is resolved first so that gold and diamonds are
            // counted through GetItemNumByType.
            foreach (var kv in items)
            {
                if (kv.Key != 0 && kv.Value != 0)
                {
                    ItemType itemType = ItemConfigCategory.Instance.GetItemType(kv.Key);
                    long num = player.GetItemNumByType(itemType, kv.Key);
                    bool enough = num >= kv.Value;
                    if (!enough) return ResponseUtil.CommonError("NotEnough_Item");
                }
            }
            if (config.NeedHero != 0)
            {
                // The lookup receives the awakened unit's own UnitId and IID together with the
                // required hero quality; if no hero matches, the request fails before any item is
                // spent.
                UnitEns heroUnit = player.UnitContainer.GetAwakenConsumeHero(unit.UnitId, unit.IID, config.HeroQuality);
                if (heroUnit == null)
                {
                    return ResponseUtil.CommonError("Awaken_NeedNotHero");
                }
                player.RemoveUnit(heroUnit.IID, "英雄觉醒", true);
            }
            // This second pass does the spending: gold and diamonds go through their own methods
            // and every other type goes through CostItem.
            foreach (var kv in items)
            {
                if (kv.Key != 0 && kv.Value != 0)
                {
                    ItemType itemType = ItemConfigCategory.Instance.GetItemType(kv.Key);
                    switch (itemType)
                    {
                        case ItemType.Gold:
                            player.UseGold(kv.Value, "英雄觉醒");
                            break;
                        case ItemType.Diamond:
                            player.UseDiamond(kv.Value, "英雄觉醒");
                            break;
                        default:
                            player.CostItem(kv.Key, kv.Value, "英雄觉醒", true);
                            break;
                    }
                }
            }
            // The level is raised before the refresh calls below so that they see the new value.
            unit.Awaken++;

            DA.LogUnit(player, unit, 6, 0, "英雄觉醒");
            GiftPackComponentSystem.TryPushHeroAwaken(SingleComponent<GiftPackComponent>.Instance, player.Role, unit);
            player.Role.AddTaskRecord(1113);
            unit.RefreshAwaken();
            // Linked holds another unit's id when it is above 0. That unit is refreshed too if the
            // domain still has it.
            if (unit.Linked > 0)
            {
                UnitEns link = ((IRoleEntity)unit).Domain.GetUnit(unit.Linked);
                if (link != null)
                {
                    link.RefreshAwaken();
                }
            }
            player.HornHeroAwaken(unit);
            return ResponseUtil.Success;
        }
    }
}
