/*
 * Handles supply-activity bonuses, which are claimed through the number-based overload. A live
 * claim marks the config number as VIP-claimed, grants either one chosen box entry or the full
 * bonus list, and logs it. On expiry, VIP holders get every configured number from the first
 * unclaimed one up to the maximum, batched into a single send and one log entry.
 */
using ETModel;

namespace ETHotfix
{
    public class Activity_Supply : Activity_Promotio
    {
        /// <summary>
        /// Returns an empty string and grants nothing; claims for this activity go through the
        /// overload below.
        /// </summary>
        public override string DoBonus(ETModel.Role role, int no)
        {
            // 此活动的奖励是极特殊的，为了满足特殊性，不得不重写此函数
            return string.Empty;
        }

        public override void  DoBonus(ETModel.Role role, ETModel.Activity activity, ActivityConfig config, int payload = 0)
        {
            var supply = activity as ActivitySupply;
            activity.SetVipBonused(config.No, true);
            // Optional configs grant only the box entry chosen by payload under the first bonus's
            // class. If the lookup finds nothing, no item is given, but the number stays marked
            // and the claim is still logged.
            if (supply.IsOptional(config))
            {
                var classId = config.GetFirstBonus().ClassId; // 策划规定可选配置只给第一个奖励
                var con = BoxConfigCategory.Instance.GetConfig(classId, payload);
                if (null != con)
                {
                    role.GiveBonus(con.ClassId, con.Amount, Name);
                }
            }
            else
            {
                role.GiveBonus(config.GetBonusInfos(), Name);
            }

            LogToDB(role, activity, config.No, false, true);
        }

        protected override void DoExpiredBonus(ETModel.Role role, ETModel.Activity activity, bool expired = true)
        {
            var supply = activity as ETModel.ActivitySupply;
            if (!supply.IsVip) return;

            // 先把之前未领的领了
            var no = supply.FirstUnBonusVip();
            // A result of zero or less ends here with nothing sent or logged.
            if (no <= 0)
                return;

            var configs = supply.GetConfigs();
            var max = supply.GetMaxNo();
            var sender = BonusInfos.Create();
            for (var i = no; i <= max; ++i)
            {
                if (configs.TryGetValue(i, out ActivityConfig config))
                {
                    supply.SetVipBonused(i, true);
                    if (supply.IsOptional(config))
                    {
                        // 这种情况下，策划规定只发配置里的第一个奖励
                        var bcConf = BoxConfigCategory.Instance.GetConfig(config.GetFirstBonus().ClassId);
                        if (null != bcConf)
                        {
                            // 这个奖励组如果不是可选的，那么只有一种道具
                            var bg = bcConf.GetFirst();
                            sender.AddToClass(bg.ClassId, bg.Amount, 0);
                        }
                    }
                    else
                    {
                        sender.Add(config.GetBonusInfos());
                    }
                }
            }

            // Numbers missing from the configs are skipped, so an empty batch sends and logs
            // nothing.
            if (!sender.IsEmpty)
            {
                SendBonus(role, sender.Export(), expired);
                LogToDB(role, activity, 0, true, true);
            }
        }
    }
}
