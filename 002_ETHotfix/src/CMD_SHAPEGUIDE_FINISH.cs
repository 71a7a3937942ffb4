/*
 * Two commands drive a timed upgrade. RUN consumes one of item 1278 and stores a finish time,
 * based on the next level's config, in ShapeGuideTime. FINISH, once that time has passed, clears
 * the timer, raises ShapeGuideLv and grants that level's bonus. ShapeGuideTime also serves as the
 * in-progress flag: a value above zero means an upgrade is running.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_SHAPEGUIDE_RUN : RoleCommand
    {
        public override ushort GetMsgID() => 8890;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // A running timer blocks starting another upgrade.
            if (player.Profile.ShapeGuideTime > 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int tarLv = player.Profile.ShapeGuideLv;
            // Levels run from 1 to the config count; e.g. with Count 5, level 5 is rejected and
            // level 4 targets config 5.
            int maxLv = ShapeGuideConfigCategory.Instance.Count;
            if (tarLv >= maxLv)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            ShapeGuideConfig config = ShapeGuideConfigCategory.Instance.Get(tarLv + 1);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int itemId = 1278;
            if (player.GetItemNum(itemId) <= 0)
            {
                return ResponseUtil.CommonError("ShapeGuide_NoItem");
            }
            player.CostItem(itemId, 1, "堡垒组装", true);
            // Config.Time is multiplied by 60 into the units of DateMgr.Game.Now; e.g. Time 30
            // sets the finish time to Now + 1800.
            player.Profile.ShapeGuideTime = config.Time * 60 + DateMgr.Game.Now;
            return ResponseUtil.Success;
        }
    }
    
    public class CMD_SHAPEGUIDE_FINISH : RoleCommand
    {
        public override ushort GetMsgID() => 8891;
        
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int finishTime = player.Profile.ShapeGuideTime;
            // Zero means no upgrade is running, and a finish time still in the future is too early
            // to claim.
            if (finishTime <= 0 || DateMgr.Game.Now < finishTime)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The timer is cleared and the level raised before the lookup, so the config read is
            // the same level RUN used (old level + 1).
            player.Profile.ShapeGuideTime = 0;
            player.Profile.ShapeGuideLv++;
            ShapeGuideConfig config = ShapeGuideConfigCategory.Instance.Get(player.Profile.ShapeGuideLv);
            player.GiveBonus(config.GetBonusInfos(), "堡垒组装");

            DData result = new DData();
            // The role's exported bonus is returned under "bonus" for the client to display.
            DData bonus = player.Role.ExportBonus();
            result.Set("bonus", bonus);
            return result;
        }
    }
    
}
