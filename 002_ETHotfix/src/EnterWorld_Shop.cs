/*
 * On world entry, opens every shop the role newly qualifies for; the work runs synchronously.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[AsyncEvent]
	public class EnterWorld_Shop : AAsyncEvent<AsyncEvent.EnterWorld>
	{
		protected override async ETTask Run(AsyncEvent.EnterWorld arg)
		{
			ShopComponent.Instance.OnEnterWorld(arg.Role);
			await ETTask.CompletedTask;
		}
	}
}
