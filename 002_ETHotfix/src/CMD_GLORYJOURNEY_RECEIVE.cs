/*
 * Routes message 8854 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_RECEIVE, passing the
 * player and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_RECEIVE : RoleCommand
	{
		public override ushort GetMsgID() => 8854;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_RECEIVE(player, args);
		}
	}
}
