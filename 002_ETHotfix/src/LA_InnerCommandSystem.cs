/*
 * Connects InnerCommandComponent to the framework lifecycle by forwarding the Awake and Load
 * callbacks to the component's own Awake and Load methods.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class InnerCommandAwakeSystem : AwakeSystem<InnerCommandComponent>
	{
		public override void Awake(InnerCommandComponent self)
		{
			self.Awake();
		}
	}

	[ObjectSystem]
	public class InnerCommandLoadSystem : LoadSystem<InnerCommandComponent>
	{
		public override void Load(InnerCommandComponent self)
		{
			self.Load();
		}
	}
}
