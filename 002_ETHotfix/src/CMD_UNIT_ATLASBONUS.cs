/*
 * Pays the one-time diamond reward for a hero atlas entry. The unit must have a HeroAtlas record,
 * and its bonus must not have been claimed yet.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_ATLASBONUS : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_ATLASBONUS; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int unit = args.QueryInt("unit");
            // 有记录
            if (!player.HasRecord(RecordType.HeroAtlas, unit))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Unit_NoHave);
            }
            if (player.Profile.IsHeroAtlasBonusRecived(unit))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Activity_Bonused);
            }
            var config = UnitConfigCategory.Instance.Get(unit);
            // The reward is indexed by unit quality. For example, with four diamond entries,
            // qualities 0 to 3 are paid, while quality 4 gets nothing and still returns success.
            if (CommonConfig.HeroAtlasDiamonds.Length > config.Quality)
            {
                // The claim flag is set before the diamonds are given.
                player.Profile.SetHeroAtlasBonus(unit);
                // 领奖
                player.GiveBonus((int)RewardType.DIAMOND, CommonConfig.HeroAtlasDiamonds[config.Quality], "英雄图鉴奖励");
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
