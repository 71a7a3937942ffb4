/*
 * Handles message 2108, raising the holy resonance core by one level. After the unlock and
 * CheckHolyUpgrade checks, it charges both costs of the next level's HolyItemResonanceLvConfig and
 * increments HolyCoreLevel. It then refreshes holy effects on cached heroes tied to each slotted
 * holy item and to every id in HolyItems.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_HOLY_CORE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2108;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceHoly())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            string ret = player.Role.ResonanceInfo.CheckHolyUpgrade();
            if (ret != null)
            {
                return ResponseUtil.CommonError(ret);
            }
            // Read before the increment, so its costs are the price of the level being gained.
            HolyItemResonanceLvConfig cfg = HolyItemResonanceLvConfigCategory.Instance.Get(player.ResonanceInfo.HolyCoreLevel + 1);
            player.CostItem(cfg.CostItem1, cfg.CostNum1, "圣物共鸣核心");
            player.CostItem(cfg.CostItem2, cfg.CostNum2, "圣物共鸣核心");
            player.Role.ResonanceInfo.HolyCoreLevel = player.Role.ResonanceInfo.HolyCoreLevel + 1;
            {
                int slotCount = player.ResonanceInfo.GetHolySlotCount();
                for (int i = 0; i < slotCount; i++)
                {
                    int id = player.Role.ResonanceInfo.GetHolyItem(i);
                    // Slots holding 0 or less are skipped.
                    if (id > 0)
                    {
                        var list = player.Role.CacheUnits.GetHeroes(id);
                        list?.ForEach(v => { v?.Unit?.RefreshHoly(); });
                    }
                }
            }
            var items = player.Role.ResonanceInfo.HolyItems;
            foreach (int holyid in items)
            {
                var list = player.Role.CacheUnits.GetHeroes(holyid);
                // Null lists, entries and units are skipped.
                list?.ForEach(v => { v?.Unit?.RefreshHoly(); });
            }
            return ResponseUtil.Success;
        }
    }
}
