/*
 * Saves the chosen battle speed index to the profile and queues the fight-speed extra message.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_SETFIGHTSPEED : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_SETFIGHTSPEED; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDB = new DData();
            int timeScale = args.QueryInt("timeScale");
            // An index past the end of GameTimeScale is capped to the last entry. For example,
            // with 3 scales a request of 5 is stored as 2.
            if (timeScale >= CommonConfig.GameTimeScale.Length)
            {
                timeScale = CommonConfig.GameTimeScale.Length - 1;
            }
            player.Role.Profile.FightSpeed = timeScale;
            player.AddExtraMessage((int)PropertyType.ExtraMessage_FightSpeed);
            return resDB;
        }
    }
}
