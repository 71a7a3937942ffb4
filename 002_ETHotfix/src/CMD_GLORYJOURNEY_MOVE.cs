/*
 * Routes message 8850 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_MOVE, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_MOVE : RoleCommand
	{
		public override ushort GetMsgID() => 8850;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_MOVE(player, args);
		}
	}
}
