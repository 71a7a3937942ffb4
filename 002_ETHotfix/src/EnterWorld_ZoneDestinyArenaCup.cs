/*
 * When a role enters the world, Sync aligns its cup info with the current cup version.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[AsyncEvent]
	public class EnterWorld_ZoneDestinyArenaCup : AAsyncEvent<AsyncEvent.EnterWorld>
	{
		protected override async ETTask Run(AsyncEvent.EnterWorld arg)
		{
			SingleComponent<DestinyArenaCupMatchComponent>.Instance.Sync(arg.Role);
			await ETTask.CompletedTask;
		}
	}
}
