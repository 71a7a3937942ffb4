using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A role entering the world gets the open activities (and loses the closed ones): ActivityComponent.OnEnterWorld.
	/// </summary>
	[AsyncEvent]
	public class EnterWorld_Activity : AAsyncEvent<AsyncEvent.EnterWorld>
	{
		protected override async ETTask Run(AsyncEvent.EnterWorld arg)
		{
			SingleComponent<ActivityComponent>.Instance.OnEnterWorld(arg.Role);
			await ETTask.CompletedTask;
		}
	}
}
