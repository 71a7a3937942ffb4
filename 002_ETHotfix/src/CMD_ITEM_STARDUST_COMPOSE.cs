/*
 * Converts stardust into its Compound item for a gold fee. amount must be 1 to 9999, and the
 * stardust cost is CompoundNum * amount. The gold cost is amount times the StardustComposeCost
 * entry at the stardust's Quality. Both costs are checked before gold and then stardust are taken,
 * and amount of Compound is given.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ITEM_STARDUST_COMPOSE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.ItemStardustCompose;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData response = new DData();
            int mat = args.QueryInt("mat");
            int amount = args.QueryInt("amount");
            if (amount <= 0) return ResponseUtil.CommonError(CommonTipsDesc.Compose_Item_Zero);
            if (amount > 9999) return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            var config = ItemConfigCategory.Instance.Get(mat);
            //不是星尘或者不能合成
            if (config == null || !config.ItemType.Is(ItemType.Stardust) || config.Compound <= 0 || config.CompoundNum <= 0)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            //星尘品质越界
            if (config.Quality < 0 || config.Quality >= CommonConfig.StardustComposeCost.Length)
            {
                // A quality outside the cost table is logged as missing config before the request
                // is rejected.
                Log.Error($"道具{mat}品质{config.Quality}未配置{nameof(CommonConfig.StardustComposeCost)}，无法星尘合成");
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            }

            int costMat = config.CompoundNum * amount;//需要的星尘量
            //检验是否满足星尘数量
            if (!player.Role.CheckCost(mat, costMat))
                return ResponseUtil.CommonError(CommonTipsDesc.NotEnough_Material);

            //检验金币数量
            int costGold = amount * CommonConfig.StardustComposeCost[config.Quality];
            // The id 1001 balance is checked against costGold, and a shortfall reports
            // NotEnough_Gold. For example, amount 4 at a table cost of 50 needs 200.
            if (!player.Role.CheckCost(1001, costGold))
                return ResponseUtil.CommonError(CommonTipsDesc.NotEnough_Gold);

            //消耗材料，并将星尘转换为其他道具
            player.UseGold(costGold, "星尘合成");
            player.CostItem(mat, costMat, "星尘合成");
            player.GiveBonus(config.Compound, amount, "星尘合成");

            return response;
        }
    }
}
