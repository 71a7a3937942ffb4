/*
 * Collects one batch from a lode for message 6011, using a free collection while any remain and a
 * paid one after that. Free collections are capped by GetLodeFreeCount for the config's Free
 * value. Paid ones need PayReceiveCount below GetLodePayCount and enough diamonds for GetPayCost.
 * After the counter rises, the lode's bonus is granted and the collection feeds records, daily
 * tasks, theme progress and surprise-bonus checks.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_RECEIVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6011;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var id = args.QueryInt("id");
            var lode = role.Lodes.Get(id);
            if(lode == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var lodeConfig = LodesConfigCategory.Instance.Get(id);
            if(lode.FreeReceiveCount < LodeEnsExtension.GetLodeFreeCount(role.Player, lodeConfig.Free))
            {
                lode.FreeReceiveCount ++;
            }
            else
            {
                var amount = role.GetLodePayCount(lodeConfig);
                if(lode.PayReceiveCount >= amount)
                {
                    return ResponseUtil.CommonError("Lode_Challage_AmountEmpty");
                }
                // Both GetPayCost calls come before PayReceiveCount rises, so the check and the
                // charge use the same price.
                if (!role.CheckDiamond(lode.GetPayCost()))
                {
                    return ResponseUtil.CommonError("NotEnough_Diamond");
                }
                role.UseDiamond(lode.GetPayCost(), "矿脉领取");
                lode.PayReceiveCount ++;
            }
            lode.ReceiveBonus();
            // Two surprise-bonus checks, with ids 116 and 139, each count this collection as 1.
            SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(role, TaskConditionType.BUY, (int)RedPoint.DIAMOND, 1, "矿脉领取", 116);
            SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(role, TaskConditionType.BUY, (int)RedPoint.DIAMOND, 1, "矿脉领取", 139);
            role.AddRecord(RecordKey.LODE_COLLECT_COUNT, 1);
            role.AddDailyTaskProg(DailyTaskType.LODE_COLLECT_COUNT, 1);
            
            role.AddThemeProg(ThemeExchangeCondType.LODB_COLLECT_COUNT, 1);
            SingleComponent<ThemeComponent>.Instance.AddTaskProg(role, TaskConditionType.LODB_COLLECT_COUNT, 1);
			DA.LogMineCollect(role, lode);
            return await ResponseUtil.SuccessTask();
        }
    }
}
