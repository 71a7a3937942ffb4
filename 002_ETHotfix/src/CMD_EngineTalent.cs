/*
 * Talent handlers that share EngineTalentInfo, which keeps a level per talent id and a total in
 * Level. Upgrading charges config.Cost at the talent's current level in engine amulets and raises
 * both counts. Resetting refunds Cost[0..level-1] of every talent and zeroes all levels and the
 * total. The extra-attribute command sets a bonus flag at no cost once the player level meets
 * Cond. Each handler ends by refreshing CultivateData and queueing a Cultivate message.
 */
using ETModel;

namespace ETHotfix
{
    //堡垒天赋升级
    public class CMD_ENGINETALENT_UP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_ENGINETALENT_UP;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryInt("id", 0);        //堡垒天赋ID

            var config = EngineTalentConfigCategory.Instance.Get(id);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            //检测升级条件
            var code = config.CheckUp(player);
            // Three known codes return errors, the first two carrying the required level. Any
            // other result, null included, lets the upgrade go on.
            switch (code)
            {
                case "EngineTalent_NoFrontLevel":
                    return ResponseUtil.CommonError(code, config.FrontLevel.ToString());
                case "EngineTalent_NoAllLevel":
                    return ResponseUtil.CommonError(code, config.AllLevel.ToString());
                case "EngineTalent_MaxLevel":
                    return ResponseUtil.CommonError(code);
            }
            var level = player.EngineTalentInfo.GetLevel(id);
            var num = player.GetItemNum(ItemConfigCategory.Instance.ItemType2ID(ItemType.ENGINEAMULET));
            // Indexed by current level: a talent at level 0 pays Cost[0], and at level 2 it pays
            // Cost[2].
            var cast = config.Cost[level];

            //不足已经验证了升级条件，所以这里必有物品消耗（不会出现0）
            if (num < cast)
                return ResponseUtil.CommonError("NotEnough_Item");

            player.CostItem(ItemConfigCategory.Instance.ItemType2ID(ItemType.ENGINEAMULET), cast, "堡垒引擎");
            player.EngineTalentInfo.AddLevel(id, 1);
            // The total moves with the per-talent level; reset treats a total of 0 as nothing
            // learned.
            player.EngineTalentInfo.Level += 1;
            
            // Logs the total after the increment minus one, which is the total before this
            // upgrade.
            player.Role.LogCastleEngine( player.EngineTalentInfo.Level - 1);//堡垒天赋强化
                        
            player.Role.CultivateData.RefreshEngineTalent();

            //发送客户端堡垒引擎天赋升级驱动 
            player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SmartEnum.Cultivate.堡垒天赋);           
            return ResponseUtil.Success;
        }
    }


    //激活堡垒天赋的额外属性
    public class CMD_ENGINETALENT_OTHERATTR : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_ENGINETALENT_OTHERATTR;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            //不需要消耗
            var id = args.QueryInt("id", 0);        //堡垒天赋ID

            // A bonus that is already set is refused, so each id activates once.
            if (player.EngineTalentInfo.CheckEngineTalentBonus(id))
                return ResponseUtil.CommonError("Collection_Attr_Actived");

            var config = EngineTalentAttrConfigCategory.Instance.Get(id) as EngineTalentAttrConfig;
            if (player.Level < config.Cond)
                return ResponseUtil.CommonError("Unlock_NotEnough_Level");

            //如果符合
            player.EngineTalentInfo.SetEngineTalentBonus(id, true);
            player.Role.CultivateData.RefreshEngineTalent();

            //发送客户端堡垒引擎天赋多属性驱动       
            player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SmartEnum.Cultivate.堡垒天赋);
            return ResponseUtil.Success;
        }
    }

    //重置堡垒天赋
    public class CMD_ENGINETALENT_RESET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_ENGINETALENT_RESET;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            //重置可以返回所有的兵魂碎片
            if(player.EngineTalentInfo.Level == 0)
                return ResponseUtil.CommonError("Data_Error");  //未学习过天赋

            // Kept for the log at the end, since Level is zeroed next.
            var previous = player.EngineTalentInfo.Level;
            player.EngineTalentInfo.Level = 0;

            int sum = 0;
            foreach (var config in EngineTalentConfigCategory.Instance.Values)
            {
                // Example: a talent at level 3 refunds Cost[0]+Cost[1]+Cost[2].
                var level = player.EngineTalentInfo.GetLevel(config.Id);
                if(level > 0)
                {
                    for (int i = 0; i < level; i++)
                    {
                        sum += config.Cost[i];
                    }
                    player.EngineTalentInfo.SetLevel(config.Id, 0);
                }
            }

            // All talents are refunded in one grant.
            player.GiveBonus(ItemType.ENGINEAMULET, sum, "堡垒引擎");
            
            player.Role.CultivateData.RefreshEngineTalent();

            //发送客户端堡垒引擎天赋强化驱动
            player.AddExtraMessage(ExtraMessageType.Cultivate, (long)SmartEnum.Cultivate.堡垒天赋);            
            player.Role.LogCastleEngine(previous);//堡垒天赋强化
            return ResponseUtil.Success;
        }
    }
}
