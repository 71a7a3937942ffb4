/*
 * Crafts num copies of a configured recipe. CostId and CostNum are parallel arrays of material ids
 * and per-copy amounts, and num must be 1 to 9999. With CostNum [2, 5] and num 3, the player pays
 * 6 and 15 and gets ItemNum * 3 of ItemId.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ITEM_PROP_SYNTHESIS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.PropSynthesis;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData response = new DData();
            int id = args.QueryInt(PlayerKey.Id);
            int num = args.QueryInt("n");

            var config = PropSynthesisConfigCategory.Instance.Get(id);
            if (config == null || num <= 0 || num > 9999)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            // Arrays of unequal length would pair ids with the wrong amounts, so the request is
            // rejected.
            if (config.CostId == null || config.CostNum == null || config.CostId.Length != config.CostNum.Length)
                return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);

            //检验消耗材料
            for (int i = 0; i < config.CostId.Length; i++)
            {
                // Every material is checked before any is spent, so a shortfall in one leaves all
                // of them untouched.
                if (!player.Role.CheckCost(config.CostId[i], config.CostNum[i] * num))
                    return ResponseUtil.CommonError(CommonTipsDesc.NotEnough_Material);
            }

            //消耗，并获得奖励
            for (int i = 0; i < config.CostId.Length; i++)
            {
                player.CostItem(config.CostId[i], config.CostNum[i] * num, "新道具合成");
            }

            player.GiveBonus(config.ItemId, config.ItemNum * num, "新道具合成");

            return response;
        }
    }
}
