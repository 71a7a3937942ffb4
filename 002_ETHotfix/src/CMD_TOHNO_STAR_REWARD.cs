/*
 * Claims a chapter's star rewards. Every reward config whose NeedStar is within the chapter's star
 * total and which has not been claimed pays out, and its claimed bit is then set.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_TOHNO_STAR_REWARD : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOHNO_STAR_REWARD;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int chapter = args.QueryInt("chapter");

            List<int> reward = TohnoStarRewardConfigCategory.Instance.GetChapterRewards(chapter);
            // A chapter with no reward list returns an error with an empty key.
            if (reward == null || reward.Count == 0)
            {
                return ResponseUtil.CommonError("");
            }

            int star = player.TohnoInfo.GetTohnoStarByChapter(chapter);
            // Several thresholds can be claimed in one request. For example, 12 stars against
            // NeedStar values 6, 12 and 18 pays the first two.
            for (int i = 0; i < reward.Count; i++)
            {
                TohnoStarRewardConfig config = TohnoStarRewardConfigCategory.Instance.Get(reward[i]);
                // A reward id with no config is skipped, and the rest of the list is still
                // processed.
                if (config == null)
                {
                    continue;
                }
                if (star < config.NeedStar || player.TohnoInfo.CheckStaReWardttBit(config.Id))
                {
                    continue;
                }

                player.GiveBonus(config.GetBonusInfos(), "远野之战");
                player.TohnoInfo.SetStaReWardttBit(reward[i]);
            }
            return ResponseUtil.Success;
        }
    }
}
