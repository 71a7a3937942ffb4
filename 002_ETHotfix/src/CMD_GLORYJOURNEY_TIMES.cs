/*
 * Routes message 8856 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_TIMES, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_TIMES : RoleCommand
	{
		public override ushort GetMsgID() => 8856;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_TIMES(player, args);
		}
	}
}
