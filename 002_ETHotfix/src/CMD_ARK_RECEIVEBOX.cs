/*
 * Pays every shape-score box that the accumulated score has reached and that is not yet flagged.
 * When the box with the highest id is claimed, the top box's score is subtracted and all box flags
 * are cleared, so the cycle restarts with the leftover score.
 */
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_RECEIVEBOX:RoleCommand {
        public override ushort GetMsgID() {
            return 7556;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool isMax = false;
            foreach (ShapeScoreConfig config in ShapeScoreConfigCategory.Instance.Values)
            {
                // The walk stops at the first config whose Score is above the current score, so
                // configs after it are not visited.
                if (player.DrawInfo.ShapeScore < config.Score)
                {
                    break;
                }

                if (!player.DrawInfo.CheckShapeBoxFlag(config.Id))
                {
                    var bonusInfos = config.GetBonusInfos();
                    player.GiveBonus(bonusInfos, "形态积分宝箱");
                    player.DrawInfo.SetShapeBoxFlag(config.Id);
                    if (config.Id == ShapeScoreConfigCategory.Instance.MaxId)
                    {
                        isMax = true;
                    }
                }
            }

            if (isMax)
            {
                var maxConfig = ShapeScoreConfigCategory.Instance.GetMax();
                // Example: a score of 1200 with a top box at 1000 leaves 200 carried into the next
                // cycle.
                player.DrawInfo.ShapeScore -= maxConfig.Score;
                player.DrawInfo.ClearShapeBoxFlag();
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
