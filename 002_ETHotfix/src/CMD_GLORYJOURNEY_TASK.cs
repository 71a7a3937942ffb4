/*
 * Routes message 8857 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_TASK, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_TASK : RoleCommand
	{
		public override ushort GetMsgID() => 8857;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_TASK(player, args);
		}
	}
}
