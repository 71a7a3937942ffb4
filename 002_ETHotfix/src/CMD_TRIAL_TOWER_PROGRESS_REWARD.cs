/*
 * Three trial tower reward claims. 8502 pays the claimable stage rewards of one storey config.
 * 8504 walks that mode's group from the same storey upward. 8505 pays the server-wide rank reward
 * of a storey once the world mark from BalanceBattle exists. Every payout sets a bit in
 * TrialTowerInfo so the same reward is not paid twice.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_TRIAL_TOWER_PROGRESS_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => 8502;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");

            // The id is a config id, not a storey. Mode and storey both come from the config.
            TrialTowerRewardConfig config = TrialTowerRewardConfigCategory.Instance.Get(id);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            List<BonusInfo> list = config.GetBonusInfos();

            for (int i = 0; i < list.Count; i++)
            {
                // CanClaimReward decides each index on its own, so only the stages the player
                // reached and has not claimed are paid.
                if (player.TrialTowerInfo.CanClaimReward(config.IsSingle, config.Storey, i))
                {
                    player.GiveBonus(list[i].ClassId, list[i].Amount, "试炼塔");

                    player.TrialTowerInfo.SetWaveBit(config.IsSingle, config.Storey, i, true);
                }
            }


            return ResponseUtil.Success;
        }
    }
    public class TRIAL_TOWER_PROGRESS_REWARD_ALL : RoleCommand
    {
        public override ushort GetMsgID() => 8504;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");

            TrialTowerRewardConfig config = TrialTowerRewardConfigCategory.Instance.Get(id);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            // The group holds every storey config of the same mode as the given config.
            List<TrialTowerRewardConfig> configList = TrialTowerRewardConfigCategory.Instance.GetGroup(config.IsSingle);

            // The start index treats the group as ordered by storey from 1: storey 3 starts at
            // index 2.
            for (int i = config.Storey - 1; i < configList.Count; i++)
            {
                TrialTowerRewardConfig item = configList[i];

                List<BonusInfo> list = item.GetBonusInfos();

                var claimCount = 0;
                // The loop runs over the length of TrialTowerStageRewardIndex, not list.Count, so
                // each storey's bonus list needs at least that many entries.
                for (int j = 0; j < CommonConfig.TrialTowerStageRewardIndex.Length; j++)
                {
                    if (player.TrialTowerInfo.CanClaimReward(item.IsSingle, item.Storey, j))
                    {
                        claimCount++;
                        player.GiveBonus(list[j].ClassId, list[j].Amount, "试炼塔");

                        player.TrialTowerInfo.SetWaveBit(item.IsSingle, item.Storey, j, true);
                    }
                }

                // A storey where nothing was claimable and some wave bit is still unset is taken
                // as not yet reached, and the walk stops there. Fully claimed storeys are passed
                // over.
                if (claimCount == 0)
                {
                    for (int j = 0; j < CommonConfig.TrialTowerStageRewardIndex.Length; j++)
                    {
                        if (player.TrialTowerInfo.CheckWaveBit(item.IsSingle, item.Storey, j) == false)
                            return ResponseUtil.Success;
                    }
                }
            }

            return ResponseUtil.Success;
        }
    }
    public class CMD_TRIAL_TOWER_RANK_REWARD_ALL : RoleCommand
    {
        public override ushort GetMsgID() => 8505;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // Storey and mode come from the client. A pair with no rank config is refused.
            int storey = args.QueryInt("storey");
            bool s = args.QueryBoolean("s");

            TrialTowerRankRewardConfig config = TrialTowerRankRewardConfigCategory.Instance.GetConfig(s, storey);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            // Payment needs both the world mark for this storey and mode and an unset per-player
            // server bit, so each player collects it at most once.
            if (GameWorldSystem.CheckTrialRankMaxStorey(GameWorld.I.Game, storey, s))
            {
                if (!player.TrialTowerInfo.CheckWaveServerBit(s, storey))
                {
                    // The bit is set before the bonus is given.
                    player.TrialTowerInfo.SetWaveServerBit(s, storey, true);

                    List<BonusInfo> list = config.GetRankBonusInfoByKey(true, 0);
                    player.GiveBonus(list, "试炼塔全服");
                }
            }

            return ResponseUtil.Success;
        }
    }
}
