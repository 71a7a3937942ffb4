/*
 * Registers Awake and Load lifecycle systems for DataPlatformComponent, each passing the component
 * directly to DA.Awake or DA.Load.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class DataPlatformAwakeSystem : AwakeSystem<DataPlatformComponent>
	{
		public override void Awake(DataPlatformComponent self)
		{
			DA.Awake(self);
		}
	}

	[ObjectSystem]
	public class DataPlatformLoadSystem : LoadSystem<DataPlatformComponent>
	{
		public override void Load(DataPlatformComponent self)
		{
			DA.Load(self);
		}
	}
}
