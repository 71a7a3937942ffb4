/*
 * Handles message 2111, which empties a holy slot after CheckSlotOffHoly approves. The slot is set
 * to 0 and given a 24-hour cooldown, and heroes of the removed item are refreshed. The change is
 * then announced and logged with new id 0.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_HOLY_TAKEOFF : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2111;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceHoly())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            int slot = args.QueryInt("slot");
            string ret = player.Role.ResonanceInfo.CheckSlotOffHoly(slot);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);
            }

            // Read before the slot is cleared, since the refresh and both logs need it.
            int oldID = player.Role.ResonanceInfo.GetHolyItem(slot);
            player.Role.ResonanceInfo.SetHolyItemSlot(slot, 0);
            player.Role.ResonanceInfo.SetSlotCool((int)SlotType.Holy, slot, DateMgr.Game.Now + 24 * 60 * 60);
            var arr1 = player.Role.CacheUnits.GetHeroes(oldID);
            arr1?.ForEach(v => { v?.Unit?.RefreshHoly(); });

            player.AddExtraMessage(MsgType.Role_HolySet, oldID);
            TA.LogResonateHolySet(player.Role, 0, oldID);

            DA.LogResonateHolySet(player.Role, 0, oldID);
            return ResponseUtil.Success;
        }
    }
}
