/*
 * Pays the reward of the trial storey the player is in, once per storey, guarded by the bonus flag
 * at index InStorey - 1. After paying, it records progress (PassTrial at storey 3, record 1531,
 * task refresh) and marks node InNode + 1 as started.
 */
using ETModel;
using System.Collections.Generic;
namespace ETHotfix
{
    public class CMD_TRIAL_STOREY_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 6412;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // Flags are zero-based: storey 1 uses flag 0, so a second claim on the same storey
            // returns Reward_Received.
            if (player.Trial.GetBonusFlags(player.Trial.InStorey - 1))
                return ResponseUtil.CommonError("Reward_Received");
            List<BonusInfo> list = player.Trial.GetStoreyReward();
            for (int i = 0; i < list.Count; i++)
                player.Role.GiveBonus(list[i], "试炼山谷");
            // The flag is set only after every bonus has been given.
            player.Trial.SetBonusFlags(player.Trial.InStorey - 1);

            if (player.Trial.InStorey == 3)
                player.AddGlobalAttrRecord(GlobalAttrRequire.PassTrial);

            player.Role.AddRecord(1531, player.Trial.InStorey);
            player.Role.RefreshTaskProg((int)TargetType.TrialFinishCount);
            TrialNodeEns trialNodeEns = player.Trial.CheckFirstExecution(player, player.Trial.InNode + 1, 10);
            trialNodeEns.IsStart = true;
            return ResponseUtil.Success;
        }
    }
}
