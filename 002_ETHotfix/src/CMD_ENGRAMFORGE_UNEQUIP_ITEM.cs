/*
 * Removes one engram-forge item, given by its instance id, from every team slot that references it
 * as either the main or the child equip. Team types come from the integer keys of the "p6" roster
 * whose values are themselves DData, and slots 1 to 4 are scanned for each team. Attributes are
 * recomputed and a cultivate message is queued only when at least one slot was cleared.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_ENGRAMFORGE_UNEQUIP_ITEM : RoleCommand
    {
        public override ushort GetMsgID() { return 9716; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(164))
                return ResponseUtil.CommonError("Unlock_Function");

            long iid = args.QueryLong("iid", 0);
            if (iid <= 0 || player.Role.EngramForgeItems.Get(iid) == null)
                return ResponseUtil.CommonError("Data_Error");

            EngramForgeInfo info = player.Role.EngramForgeInfo;
            DData roster = info.GetData("p6");
            // With no roster recorded, nothing can reference the item, so the request succeeds
            // without changes.
            if (roster == null)
                return ResponseUtil.Success;

            // Collecting the team types first means the clear calls below run only after
            // enumeration of the roster has finished.
            List<TeamType> recorded = new List<TeamType>();
            foreach (KeyValuePair<string, object> kv in roster)
            {
                // Keys that do not parse as integers, or whose values are not DData, are skipped.
                // For example, key "2" with a DData value yields TeamType 2.
                if (kv.Value is DData && int.TryParse(kv.Key, out int t))
                    recorded.Add((TeamType)t);
            }

            bool cleared = false;
            for (int i = 0; i < recorded.Count; i++)
            {
                TeamType teamType = recorded[i];
                for (int slot = 1; slot <= 4; slot++)
                {
                    // Because this is an if/else-if, the child slot is only checked and cleared
                    // when the main slot holds a different item.
                    if (info.GetEquipIid(teamType, slot) == iid)
                    {
                        info.ClearEquipSlot(teamType, slot);
                        cleared = true;
                    }
                    else if (info.GetEquipChildIid(teamType, slot) == iid)
                    {
                        info.ClearEquipChildSlot(teamType, slot);
                        cleared = true;
                    }
                }
            }

            // If no slot matched, the response is still Success, but nothing is refreshed or sent.
            if (cleared)
            {
                player.Role.CultivateData.RefreshEngramForgeItemAttr();
                player.AddExtraMessage(ExtraMessageType.Cultivate, (long)PlayerPassiveID.EngramForgeItems);
            }
            return ResponseUtil.Success;
        }
    }
}
