/*
 * Routes message 8851 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_START, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_START : RoleCommand
	{
		public override ushort GetMsgID() => 8851;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_START(player, args);
		}
	}
}
