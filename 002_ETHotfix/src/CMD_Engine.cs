/*
 * Engine handlers. One spends engine amulet items to raise Profile.EngineLevel by one and
 * refreshes engine attributes. The other grants a configured crystal reward once for a level
 * already reached.
 */
using ETModel;

namespace ETHotfix
{
    //升级引擎
    public class CMD_ENGINE_UPGRAD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.ENGINE_UPGRAD;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var lv = player.Profile.EngineLevel;
            // A null config for the current level is reported as a data error before any cost is
            // taken.
            var config = EngineLevelConfigCategory.Instance.GetUpConfig(lv);
            if(config == null)
                return ResponseUtil.CommonError("Data_Error");

            if(player.GetItemNum(ItemConfigCategory.Instance.ItemType2ID(ItemType.ENGINEAMULET)) < config.Cost)
                return ResponseUtil.CommonError("NotEnough_Material");

            player.CostItem(ItemConfigCategory.Instance.ItemType2ID(ItemType.ENGINEAMULET), config.Cost, "堡垒引擎");
            // Raised after the cost is taken and before the attribute refresh and the client
            // message.
            player.Profile.EngineLevel += 1;
            player.Role.CultivateData.RefreshEngineAttr();
            player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SmartEnum.Cultivate.堡垒);
            player.Role.AddTaskRecord(1100);                    //堡垒等级提升次数
            return ResponseUtil.Success;
        }
    }

    //领取晶体奖励
    public class CMD_ENGINE_CRYSTAL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_ENGINE_CRYSTAL;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var level = args.QueryInt("lv",0);
            // Already claimed, level not reached and no reward entry all return the same
            // Data_Error.
            if(player.Profile.IsGotEngineCrystal(level))
                return ResponseUtil.CommonError("Data_Error");          //领取过

            if(player.Profile.EngineLevel < level)
                return ResponseUtil.CommonError("Data_Error");          //等级未达到

            if(!EngineLevelConfigCategory.Instance.CrystalReward.TryGetValue(level,out var val))
                return ResponseUtil.CommonError("Data_Error");           //无此配置
            
            // Marked as claimed before the bonus is given.
            player.Profile.SetGotEngineCrystal(level,true);
            player.GiveBonus(ItemType.CRYSTAL,val,"堡垒引擎");
            

            return ResponseUtil.Success;
        }
    }
}
