/*
 * Routes message 8855 to the player's GloryJourneyInfo.CMD_GLORYJOURNEY_SNEAK, passing the player
 * and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GLORYJOURNEY_SNEAK : RoleCommand
	{
		public override ushort GetMsgID() => 8855;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return player.GloryJourneyInfo.CMD_GLORYJOURNEY_SNEAK(player, args);
		}
	}
}
