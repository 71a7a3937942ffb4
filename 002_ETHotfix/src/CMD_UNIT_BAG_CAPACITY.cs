/*
 * Raises the unit bag level by one in exchange for diamonds, priced by the config row of the
 * current level.
 */
using System;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_BAG_CAPACITY : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_BAG_CAPACITY; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDb = new DData();
            int level = player.Profile.UnitBagLevel;
            UnitBagConfig unitBagConfig = UnitBagConfigCategory.Instance.Get(level);
            // The level must be below the config count. For example, with 5 config rows a level of
            // 5 or more is refused.
            if(unitBagConfig == null || level >= UnitBagConfigCategory.Instance.Count)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            // 查询钻石
            if (player.Profile.Diamond < unitBagConfig.Diamond)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.NotEnough_Diamond);
            }
            // 扣除相应钻石
            player.UseDiamond(unitBagConfig.Diamond, "单位背包扩容");
            // The level goes up only after the diamonds are deducted.
            player.Profile.UnitBagLevel = level + 1;
            await ETTask.CompletedTask;
            return resDb;
        }
    }
}
