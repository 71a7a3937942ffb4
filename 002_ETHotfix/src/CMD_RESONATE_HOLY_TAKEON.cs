/*
 * Handles message 2110, which puts a holy item into a slot after CheckSlotOnHoly approves. Any
 * item already there is replaced, and no cooldown is set. Heroes of both the new and the displaced
 * item are refreshed, and the change is announced and logged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_HOLY_TAKEON : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2110;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceHoly())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            int slot = args.QueryInt("slot");
            int holyid = args.QueryInt("id");
            string ret = player.Role.ResonanceInfo.CheckSlotOnHoly(slot, holyid);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);
            }
            // Read before SetHolyItemSlot overwrites it, so the displaced item's heroes can be
            // refreshed and both ids logged.
            int oldHolyID = player.Role.ResonanceInfo.GetHolyItem(slot);
            player.Role.ResonanceInfo.SetHolyItemSlot(slot, holyid);
            var arr0 = player.Role.CacheUnits.GetHeroes(holyid);
            arr0?.ForEach(v => { v?.Unit?.RefreshHoly(); });
            var arr1 = player.Role.CacheUnits.GetHeroes(oldHolyID);
            arr1?.ForEach(v => { v?.Unit?.RefreshHoly(); });
            player.AddExtraMessage(MsgType.Role_HolySet, holyid);

            TA.LogResonateHolySet(player.Role, holyid, oldHolyID);
            DA.LogResonateHolySet(player.Role, holyid, oldHolyID);
            return ResponseUtil.Success;
        }
    }
}
