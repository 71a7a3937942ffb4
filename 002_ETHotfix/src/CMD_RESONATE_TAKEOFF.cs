/*
 * Handles message 2103, removing a unit from a resonance slot. The slot is cleared and given a
 * 24-hour cooldown, and equipment resonance is refreshed when max resonance is unlocked. The
 * removed unit's resonance is then refreshed, and the removal is logged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_TAKEOFF : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2103;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonance())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            int slot = args.QueryInt("slot");
            string ret = player.Role.ResonanceInfo.CheckSlotOffUnit(slot);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);

            }
            // Read before the slot is cleared, so the unit can still be refreshed and logged.
            long oldIID = player.Role.ResonanceInfo.GetUnit(slot);
            player.Role.ResonanceInfo.SetUnitSlot(slot, 0);
            player.Role.ResonanceInfo.SetSlotCool((int)SlotType.Unit, slot, DateMgr.Game.Now + 24 * 60 * 60);
            if (player.IsUnlockResonanceMax()) player.ResonanceInfo.RefreshEquipResonance(true);
            var unit = player.Role.GetUnit(oldIID);
            unit?.RefreshResonance();

            var newUnit = player.GetUnit(oldIID);
            DA.LogResonanceUnitSlot(player, slot, null, oldIID.UID(), 0, newUnit.UnitId);
            return new DData();
        }
    }
}
