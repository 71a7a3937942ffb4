/*
 * Handles message 2102, which places a unit into a resonance slot. After the unlock check, it
 * rejects a missing unit, an OtherWorld race unit and a linked unit, then runs CheckSlotOnUnit. A
 * unit above level 1 is reborn first. Only then is the slot set, equipment resonance refreshed
 * when max resonance is unlocked, and the unit refreshed, announced and logged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_TAKEON : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2102;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int slot = args.QueryInt("slot");
            long iid = args.QueryLong("iid");
            if (!player.IsUnlockResonance())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            UnitEns unit = player.GetUnit(iid);
            if (unit == null)
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            if (unit.Config().UnitRace == UnitRace.OtherWorld)
            {
                return ResponseUtil.CommonError("Unit_UnLink");
            }
            if (unit.Link > 0)
            {
                return ResponseUtil.CommonError("Unit_Link_Resonate");
            }
            string ret = player.Role.ResonanceInfo.CheckSlotOnUnit(slot, iid);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);

            }
            // Rebirth runs before the slot is assigned, so a failed rebirth leaves the slot
            // unchanged.
            if (unit.Level > 1)
            {
                ret = player.RebirthUnit(iid, false, false);
                if (ret != null)
                {
                    return ResponseUtil.CommonError(ret);
                }
            }
            player.Role.ResonanceInfo.SetUnitSlot(slot, iid);
            if (player.IsUnlockResonanceMax()) player.ResonanceInfo.RefreshEquipResonance(true);
            unit.RefreshResonance();
            player.AddExtraMessage(MsgType.Unit, unit.IID);
            DA.LogResonanceUnitSlot(player, slot, iid.UID(), null, unit.UnitId, 0);
            return ResponseUtil.Success;
        }
    }
}
