/*
 * On world entry, runs the role's title recovery and then completes the async event at once.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary> 出发称号回收 </summary>
	[AsyncEvent]
	public class EnterAppellation_Shop : AAsyncEvent<AsyncEvent.EnterWorld>
	{
		protected override async ETTask Run(AsyncEvent.EnterWorld arg)
		{
			arg.Role.TryRecoveryAppellation();
			await ETTask.CompletedTask;
		}
	}
}
