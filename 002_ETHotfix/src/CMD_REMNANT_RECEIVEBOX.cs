/*
 * Grants every score box whose threshold the accumulated RemnantScore has reached and whose flag
 * is not yet set. The loop stops at the first config whose score is not reached, so configs after
 * it are not examined.
 */
namespace ETHotfix
{
    using ETModel;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 领取遗迹积分宝箱
    /// </summary>
    public class CMD_REMNANT_RECEIVEBOX : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6182;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool anyReceived = false;
            ICollection<RemnantScoreRewardConfig> configs = RemnantScoreRewardConfigCategory.Instance.Values;
            foreach (RemnantScoreRewardConfig config in configs)
            {
                if (player.DrawInfo.RemnantScore < config.Score)
                {
                    break;
                }
                if (!player.DrawInfo.CheckRemnantBoxFlag(config.Id))
                {
                    List<BonusInfo> bonus = config.GetBonusInfos();
                    player.GiveBonus(bonus, /*遗迹宝箱奖励*/"遗迹抽奖");
                    player.DrawInfo.SetRemnantBoxFlag(config.Id);
                    // Claiming the box with the highest id starts a new cycle. The top config's
                    // score is subtracted and all box flags are cleared. For example, a score of
                    // 1050 with a top threshold of 1000 leaves 50.
                    if (config.Id == RemnantScoreRewardConfigCategory.Instance.MaxId)
                    {
                        anyReceived = true;
                    }
                }
            }
            if (anyReceived)
            {
                RemnantScoreRewardConfig config = RemnantScoreRewardConfigCategory.Instance.GetMax();
                player.DrawInfo.RemnantScore -= config.Score;
                player.DrawInfo.ClearRemnantBoxFlag();
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
