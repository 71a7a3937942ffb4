/*
 * Handles message 2105, which refreshes the resonance level limit and queues the max-resonance
 * extra message. It requires max resonance to be unlocked and the unit resonance level to have
 * reached the UnlockValue of unlock config 75. It returns the role's exported bonus data.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RESONATE_BREAKTHROUGH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2105;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceMax())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            int curLv = player.Role.ResonanceInfo.UnitLevel;
            UnlockConfig cfg = SingleComponent<UnlockHelper>.Instance.GetConfig(75, true);
            if (curLv < cfg.UnlockValue)
            {
                return ResponseUtil.CommonError("Unit_Resonate_BreakThroughLv");
            }
            player.Role.ResonanceInfo.RefreshLevelLimit();
            player.AddExtraMessage(MsgType.Unit_Ext_ResMax);
            return new DData("bonus", player.Role.ExportBonus());
        }
    }
}
