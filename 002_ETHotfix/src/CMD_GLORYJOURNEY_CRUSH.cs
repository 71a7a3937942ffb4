/*
 * Routes message 8852 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_CRUSH, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_CRUSH : RoleCommand
	{
		public override ushort GetMsgID() => 8852;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_CRUSH(player, args);
		}
	}
}
