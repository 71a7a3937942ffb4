/*
 * Handles message 2104, which clears a unit resonance slot's cooldown at 10 diamonds per started
 * hour remaining, after the unlock and CheckSlotCoolTime checks.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_RESETTIME : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2104;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonance())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            int slot = args.QueryInt("slot");
            string ret = player.Role.ResonanceInfo.CheckSlotCoolTime(slot);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);
            }

            int cooltimes = player.ResonanceInfo.GetUnitSlotCool(slot);
            // Example: 1800 seconds left is 0 whole hours plus 1 for the remainder, so 10
            // diamonds.
            int hour = (cooltimes - DateMgr.Game.Now) / 3600 + (((cooltimes - DateMgr.Game.Now) % 3600) > 0 ? 1 : 0);

            player.UseDiamond(10 * hour, "英雄共鸣槽位冷却");
            player.ResonanceInfo.SetSlotCool((int)SlotType.Unit, slot, 0);
            return ResponseUtil.Success;
        }
    }
}
