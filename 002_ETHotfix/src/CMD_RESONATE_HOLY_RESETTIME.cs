/*
 * Handles message 2109, which clears a holy slot's cooldown at a cost of 10 diamonds per started
 * hour remaining.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_HOLY_RESETTIME : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2109;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceHoly())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            int slot = args.QueryInt("slot");
            string ret = player.Role.ResonanceInfo.CheckHolySlotCoolTime(slot);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);
            }

            int cooltimes = player.ResonanceInfo.GetHolySlotCool(slot);
            // Remaining seconds rounded up to hours: 3601 seconds gives 1 + 1 = 2 hours, so 20
            // diamonds, while exactly 7200 gives 2 hours.
            int hour = (cooltimes - DateMgr.Game.Now) / 3600 + (((cooltimes - DateMgr.Game.Now) % 3600) > 0 ? 1 : 0);

            player.UseDiamond(10 * hour, "圣物共鸣槽位冷却");
            player.ResonanceInfo.SetSlotCool((int)SlotType.Holy, slot, 0);
            return ResponseUtil.Success;
        }
    }
}
