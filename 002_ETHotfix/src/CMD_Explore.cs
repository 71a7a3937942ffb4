/*
 * Handles explore commands: claiming accumulated rewards, rebalancing explore state, and buying
 * quick explores worth 7200 seconds of progress. There are two quick variants. One counts uses in
 * the role's daily data; the other counts them on the Explore info and derives zone and stage from
 * a stored chapter number. Both require unlocks 5 and 26, spend free uses first, and then charge
 * diamonds from CommonConfig.ExploreQuickCost.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_EXPLORE_REWARD : RoleCommand
    {
        public override ushort GetMsgID() { return 6101; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            Role role = player.Role;

            if (!role.IsUnlock(5))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            // An empty explore has nothing to claim, so Success is returned without calling
            // ExploreBonus.
            if (role.Explore.IsEmpty())
                return ResponseUtil.Success;

            role.ExploreBonus();

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 刷新探索
    /// </summary>
    public class CMD_EXPLORE_REFRESH : RoleCommand
    {
        public override ushort GetMsgID() { return 6102; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // The force flag is passed straight through, and this command performs no unlock
            // check.
            player.Role.ExploreBalance(args.QueryBoolean("force"));

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 快速探索
    /// </summary>
    public class CMD_EXPLORE_QUICK : RoleCommand
    {
        public override ushort GetMsgID() { return 6103; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock(5) || !role.IsUnlock(26))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            int maxTimes = role.GetExploreQuickMaxTimes();

            int times = role.Daily.ExploreQuickTimes;
            // Free and paid uses both count against the same cap.
            if (times >= maxTimes)
                return ResponseUtil.CommonError("MaxQuickTip");

            int freeTimes = role.Daily.ExploreQuickFreeTimes;
            // While free uses remain, only the free counter rises and no diamonds are spent.
            if (freeTimes < role.GetExploreQuickFreeTimes())
            {
                role.Daily.ExploreQuickFreeTimes++;
            }
            else
            {
                // The paid index is total uses minus free uses, clamped to the last cost entry.
                // For example, 5 total and 2 free gives index 3; with a 3-entry table it clamps to
                // 2.
                int index = times - freeTimes;
                index = System.Math.Min(index, CommonConfig.ExploreQuickCost.Length - 1);
                int cost = CommonConfig.ExploreQuickCost[index];
                if (!role.CheckDiamond(cost))
                    return ResponseUtil.CommonError("NotEnough_Diamond");

                role.UseDiamond(cost, "快速探索");
            }

            // Incremented only after payment succeeds, so a diamond shortfall leaves the count
            // unchanged.
            role.Daily.ExploreQuickTimes++;

            role.ExploreQuick(7200, "快速探索");
            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// 快速探索
    /// </summary>
    public class CMD_EXPLORE_QUICK_LEGACY : RoleCommand
    {
        public override ushort GetMsgID() { return 6104; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock(5) || !role.IsUnlock(26))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            ExploreInfo explore = role.Explore;

            int maxTimes = explore.LastMaxQuickTimes;

            // Same flow as the daily variant, but the counters and caps are read from and written
            // to the Explore info.
            int times = explore.LastQuickTimes;
            if (times >= maxTimes)
                return ResponseUtil.CommonError("MaxQuickTip");

            int freeTimes = explore.LastQuickFreeTimes;
            if (freeTimes < explore.LastMaxQuickFreeTimes)
            {
                explore.LastQuickFreeTimes++;
            }
            else
            {
                int index = times - freeTimes;
                index = System.Math.Min(index, CommonConfig.ExploreQuickCost.Length - 1);
                int cost = CommonConfig.ExploreQuickCost[index];
                if (!role.CheckDiamond(cost))
                    return ResponseUtil.CommonError("NotEnough_Diamond");

                role.UseDiamond(cost, "快速探索");
            }

            explore.LastQuickTimes++;

            //快速探索
            int chapter = explore.LastQuickChapter;
            // The chapter packs zone and stage as zone*10000+stage. For example, 30015 gives zone
            // 3 and stage 15.
            int zone = chapter / 10000;
            int stage = chapter % 10000;
            int time = 120 * 60;
            role.ExploreQuick(zone, stage, time, "快速探索", false);
            // The follow-up hook receives the same zone, stage and time that ExploreQuick was just
            // given.
            role.OnExploreQuick(zone, stage, time, true);
            return ResponseUtil.Success;
        }
    }
}
