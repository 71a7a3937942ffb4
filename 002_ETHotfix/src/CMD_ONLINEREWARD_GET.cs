/*
 * Pays every online-time reward tier the player has reached and not yet claimed, once the Online
 * feature is unlocked.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ONLINEREWARD_GET : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 8450;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock((int)UnlockID.Online))
            {
                return ResponseUtil.CommonError(ErrType.Unlock_Function);
            }
            // Online time is the stored total plus the span since the start stamp. For example, a
            // total of 600, a start of 1000 and now at 1300 give 900, so tiers with Time 300 and
            // 900 pay out while 1800 does not.
            int onlineTime = player.Profile.OnlineRewardTotalTime + DateMgr.Game.Now - player.Profile.OnlineRewardStartTime;
            foreach (var config in OnlineRewardConfigCategory.Instance.GetValues())
            {
                if (!player.Profile.IsOnlineRewardBonusRecived(config.Id) && onlineTime >= config.Time)
                {
                    player.Role.GiveBonus(config.GetFirstBonus(), "在线奖励");
                    // Marking each tier as received right after granting it means a repeated
                    // request skips it.
                    player.Profile.SetOnlineRewardBonus(config.Id);
                }
            }
            return ResponseUtil.Success;
        }
    }
}
