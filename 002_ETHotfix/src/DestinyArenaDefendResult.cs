/*
 * Push handler that raises DestinyArenaInfo.RankChangeTime to the pushed "time" only when that
 * value is positive and later, so it never goes backward.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class DestinyArenaDefendResult : IPushHandler
	{
		public override string Name => nameof(DestinyArenaDefendResult);

		public override async ETTask Run(Role role, DData args)
		{
			int time = args.QueryInt("time", 0);
			if (time > 0 && role.DestinyArenaInfo.RankChangeTime < time)
			{
				role.DestinyArenaInfo.RankChangeTime = time;
			}
			await ETTask.CompletedTask;
		}
	}
}
