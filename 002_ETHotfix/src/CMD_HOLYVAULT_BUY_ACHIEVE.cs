/*
 * Buys a holy vault achievement for the config picked by the two request indices. It refuses a
 * locked feature, an unknown config or an achievement already bought. Otherwise it checks and
 * deducts the price, then records the purchase and grants the bonus.
 */
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
    /// <summary>
    /// 圣物宝库：购买成就
    /// </summary>
    public class CMD_HOLYVAULT_BUY_ACHIEVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9305;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            // 检查解锁
            if (!player.IsUnlock((int)UnlockID.HolyVault))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            var index1 = args.QueryInt("p1");
            var index2 = args.QueryInt("p2");

            // "p1" and "p2" together pick one config; a pair with no config gives Data_Error.
            HolyVaultConfig config = HolyVaultConfigCategory.Instance.GetConfig(index1, index2);

            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // The bonus config is looked up by AchieveBonus, while the purchase flag below is
            // checked and set by AchieveId.
            HolyVaultAchieveConfig holyVaultAchieveConfig = HolyVaultAchieveConfigCategory.Instance.Get(config.AchieveBonus);

            // 检查是否重复购买
            if (player.Role.HolyVaultInfo.CheckAchieve(config.AchieveId))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // 检查资源是否足够
            if (!player.CheckCost(config.AchiveCost, config.AchievePrice))
            {
                // The error passes the cost item id as its argument.
                return ResponseUtil.CommonError("NotEnough_Item2", config.AchiveCost.ToString());
            }

            // 消耗资源
            player.CostItem(config.AchiveCost, config.AchievePrice, "圣物宝库", true);

            // 奖励
            player.Role.HolyVaultInfo.SetAchieve(config.AchieveId, true);
            player.GiveBonus(holyVaultAchieveConfig.GetBonusInfos(), "圣物宝库");

            return await ResponseUtil.SuccessTask();
        }
    }
}
