/*
 * Composes a client-chosen amount of a composable OtherBox item into its configured Compound item.
 * amount must be 1 to 9999, and the material cost is CompoundNum per unit. For example,
 * CompoundNum 5 and amount 3 cost 15 of mat and give 3 of Compound.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ITEM_COMMON_COMPOSE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.ItemCommonCompose;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData response = new DData();
            int mat = args.QueryInt("mat");
            int amount = args.QueryInt("amount");
            if (amount <= 0) return ResponseUtil.CommonError(CommonTipsDesc.Compose_Item_Zero);
            if (amount > 9999) return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            var config = ItemConfigCategory.Instance.Get(mat);
            //不是可合成道具或者不能合成
            if (config == null || !config.ItemType.Is(ItemType.OtherBox) || config.Compound <= 0 || config.CompoundNum <= 0)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);


            int costMat = config.CompoundNum * amount;//需要的材料量
            //检验是否满足材料数量
            if (!player.Role.CheckCost(mat, costMat))
                return ResponseUtil.CommonError(CommonTipsDesc.NotEnough_Material);
            
            // The material is taken only after CheckCost passes for the full cost, so a short
            // stock leaves the player's items untouched.
            player.CostItem(mat, costMat, "星尘合成");
            player.GiveBonus(config.Compound, amount, "星尘合成");
            return response;
        }
    }
}
