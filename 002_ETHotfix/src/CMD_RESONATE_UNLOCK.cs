/*
 * Handles message 2101, which unlocks a resonance slot once CheckUnlock passes, paid with item
 * 1013 or diamonds.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_UNLOCK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2101;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int slot = args.QueryInt("slot");
            string ret = player.Role.ResonanceInfo.CheckUnlock(slot);
            if (!string.IsNullOrEmpty(ret))
            {
                return ResponseUtil.CommonError(ret);
            }
            // 100 of item 1013 are taken whenever held; 1000 diamonds are the fallback, and with
            // neither the slot stays locked.
            if (player.GetItemNum(1013) >= 100)
            {
                player.CostItem(1013, 100, "解锁共鸣槽位");
            }
            else if (player.CheckDiamond(1000))
            {
                player.UseDiamond(1000, "解锁共鸣槽位");
            }
            else
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            player.ResonanceInfo.SetUnitSlotFlag(slot);
            return ResponseUtil.Success;
        }
    }
}
