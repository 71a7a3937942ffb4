/*
 * Routes message 8858 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_INIT, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_INIT : RoleCommand
	{
		public override ushort GetMsgID() => 8858;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_INIT(player, args);
		}
	}
}
