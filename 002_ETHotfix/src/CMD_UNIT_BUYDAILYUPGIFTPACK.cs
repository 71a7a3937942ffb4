/*
 * Sells one daily hero upgrade gift pack for diamonds. A request must pass several gates: the
 * config must exist, and packs of type 1012 or 9999 must match the player's account age. The
 * config must also be the one GetNewCongfig currently offers for its type, and today's purchase
 * count must be under BuyCount. A request that fails one of these gates gets an error with an
 * empty key.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_BUYDAILYUPGIFTPACK : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_BUYDAILYUPGIFTPACK; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int configIdx = args.QueryInt("configid");
            DailyUnitUpGiftPackConfig config = DailyUnitUpGiftPackConfigCategory.Instance.Get(configIdx);
            if(config == null)
                return ResponseUtil.CommonError(string.Empty);
            if(config.Type == 1012 || config.Type == 9999)
            {
                // From day 8 on, a player may buy only type 9999; before that, only type 1012. For
                // example, CreateDay 3 with a 9999 pack is refused.
                if(config.Type != ( player.CreateDay >= 8 ? 9999 : 1012 ))
                    return ResponseUtil.CommonError(string.Empty);
            }
            DailyUnitUpGiftPackConfig configCheck = DailyUnitUpGiftPackConfigCategory.Instance.GetNewCongfig(config.Type,player);
            if(configCheck == null || configCheck.Id != config.Id)
                return ResponseUtil.CommonError(string.Empty);
            #region 检验可购买
            int count = player.Daily.GetDailyUnitUpFlag(config.Id);
            // Example: with BuyCount 2 and one purchase today, a second purchase is allowed; after
            // that, requests are refused.
            bool check = config.BuyCount > count;
            if (!check)
                return ResponseUtil.CommonError(string.Empty);

            #endregion
            if (player.CheckDiamond(config.CostCount))
            {
                #region 购买礼包
                // The daily counter is raised before the diamonds are spent and the bonuses given.
                player.Daily.SetDailyUnitUpFlag(config.Id, count + 1);
                player.UseDiamond(config.CostCount, "英雄升级升阶每日礼包");
                List<BonusInfo> list = config.GetBonusInfos();
                for (int i = 0; i < list.Count; i++)
                {
                    player.GiveBonus(list[i].ClassId, list[i].Amount, "英雄升级升阶每日礼包");
                }
                #endregion
            }
            else
            {
                return ResponseUtil.CommonError(ErrorResponseTip.NotEnough_Diamond);
            }
            return ResponseUtil.Success;
        }
    }
}
