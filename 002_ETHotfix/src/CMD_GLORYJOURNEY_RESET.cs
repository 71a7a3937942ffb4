/*
 * Routes message 8853 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_RESET, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_RESET : RoleCommand
	{
		public override ushort GetMsgID() => 8853;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_RESET(player, args);
		}
	}
}
