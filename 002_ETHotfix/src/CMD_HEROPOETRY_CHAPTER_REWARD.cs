/*
 * Handles a claim for a hero poetry chapter reward. It looks up the chapter config for the id,
 * requires the chapter to be finished and not yet claimed, and checks that both reward arrays
 * reach the chapter. Only then does it mark the chapter claimed and grant the matching item.
 */
namespace ETHotfix;

public class CMD_HEROPOETRY_CHAPTER_REWARD : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 9004;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        var id = args.QueryInt("id");
        var chapter = args.QueryInt("chapter");
        
        var config = HeroPoetryChapterConfigCategory.Instance.Get(id);
        if (config == null)
        {
            return ResponseUtil.CommonError(nameof(ErrCode.Data_Error));
        }
        
        if (HeroPoetryLevelConfigCategory.Instance.CheckChapterOver(player, id, chapter) == false)
        {
            return ResponseUtil.CommonError(nameof(ErrCode.Data_Error));
        }
        
        if (player.HeroPoetryInfo.CheckChapterRewardBit(id, chapter))
        {
            return ResponseUtil.CommonError(nameof(ErrCode.Data_Error));
        }
        
        // Chapter numbers are 1-based, so chapter 3 reads index 2, and both RewardIds and
        // RewardNums must hold at least three entries.
        if (config.RewardIds.Length <= chapter - 1 || config.RewardNums.Length <= chapter - 1)
        {
            return ResponseUtil.CommonError(nameof(ErrCode.Data_Error));
        }
        
        // The claim bit is set before the bonus is granted, so a repeated request for the same
        // chapter is stopped by the bit check above.
        player.HeroPoetryInfo.SetChapterRewardBit(id, chapter, true);
        
        player.GiveBonus(config.RewardIds[chapter - 1], config.RewardNums[chapter - 1], "英雄诗篇", 1);

        return ResponseUtil.Success;
    }
}
