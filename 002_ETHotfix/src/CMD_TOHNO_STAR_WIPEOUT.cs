/*
 * Two commands sweep Tohno difficulties that are cleared at max star in exchange for diamonds.
 * CMD_TOHNO_STAR_WIPEOUT sweeps the given id once, at the price from GetTohonWipeOutDiamond.
 * CMD_TOHNO_STAR_WIPEOUT_All sweeps the highest such id n times under a single charge. Both raise
 * WipeOutCount by one for each reward granted.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TOHNO_STAR_WIPEOUT : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOHNO_STAR_WIPEOUT;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int lv = args.QueryInt("id");
            TohnoConfig config = TohnoConfigCategory.Instance.Get(lv);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Only a difficulty cleared at max star can be swept.
            if (!player.TohnoInfo.ChecktMaxStar(lv))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            //次数校验
            int wipeOutCount = player.TohnoInfo.GetTohonWipeOutCount();
            // GetTohonWipeOutCount gives the sweeps still available, and it must be positive.
            if (wipeOutCount <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            int diamond = player.TohnoInfo.GetTohonWipeOutDiamond(lv);
            //货币校验
            if (!player.CheckDiamond(diamond))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }


            player.UseDiamond(diamond, "远野之战");

            player.GiveBonus(config.GetBonusInfos(), "远野之战");

            // WipeOutCount is the used-sweep counter that the remaining count and the per-sweep
            // prices are based on.
            player.TohnoInfo.WipeOutCount += 1;
            return ResponseUtil.Success;
        }
    }

    public class CMD_TOHNO_STAR_WIPEOUT_All : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOHNO_STAR_WIPEOUT_All;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int num = args.QueryInt("n");

            // n must be between 1 and the number of remaining sweeps.
            if (num <= 0 || num > player.TohnoInfo.GetTohonWipeOutCount())
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Levels are walked from MaxId downward, and the method returns inside the first
            // match. So only the highest difficulty cleared at max star is swept.
            for (int lv = TohnoConfigCategory.Instance.MaxId; lv >= 1; lv--)
            {
                bool check = player.TohnoInfo.ChecktMaxStar(lv);
                if (check)
                {
                    TohnoConfig config = TohnoConfigCategory.Instance.Get(lv);//远野之战记录配置表id
                    int amount = 0;//1~5星 不同难度的扫荡花费
                    for (int i = 0; i < num; i++)
                    {
                        // The price of sweep slot i is WipeOut[i], and slots below WipeOutCount
                        // cost nothing. For example, with WipeOutCount 0 and n 2, the cost is
                        // WipeOut[0] + WipeOut[1].
                        amount += player.TohnoInfo.WipeOutCount > i ? 0 : config.WipeOut[i];
                    }

                    //货币校验
                    if (!player.CheckDiamond(amount))
                    {
                        return ResponseUtil.CommonError("NotEnough_Diamond");
                    }

                    player.UseDiamond(amount, "远野之战");

                    // The count is captured before the loop because WipeOutCount is raised inside
                    // it. This keeps the granted slots the same as the charged ones.
                    int wipeOutCount = player.TohnoInfo.WipeOutCount;
                    for (int i = 0; i < num; i++)
                    {
                        if (wipeOutCount <= i)
                        {
                            player.GiveBonus(config.GetBonusInfos(), "远野之战");
                            player.TohnoInfo.WipeOutCount += 1;
                        }
                    }
                    return new DData("bonus", player.Role.ExportBonus());
                }
            }
            // If no level is cleared at max star, the request returns success without charging or
            // granting anything.
            return ResponseUtil.Success;
        }
    }
}
