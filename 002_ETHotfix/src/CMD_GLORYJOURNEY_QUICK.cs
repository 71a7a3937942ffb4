/*
 * Routes message 8859 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_QUICK, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_QUICK : RoleCommand
	{
		public override ushort GetMsgID() => 8859;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_QUICK(player, args);
		}
	}
}
