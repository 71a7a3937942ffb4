/*
 * Handles message 1016 by setting daily record 1011 for the given id to 1 the first time that id
 * is seen, and replies with an empty DData.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(1016, needLock: true)]
	public class CMD_DAILY_REDDOT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1016;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			DData result = new DData();
			int id = args.QueryInt("id", 0);
			// If the record for this id already exists, a repeated request changes nothing.
			if (!player.HasDailyRecord(1011, id))
			{
				player.AddDailyRecord(1011, id, 1);
			}
			return result;
		}
	}
}
