/*
 * Registers awake and load systems for ThinkingDataComponent; both have empty bodies, so creating
 * or reloading it runs no setup.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class ThinkingDataAwakeSystem : AwakeSystem<ThinkingDataComponent>
	{
		public override void Awake(ThinkingDataComponent self)
		{
		}
	}

	[ObjectSystem]
	public class ThinkingDataLoadSystem : LoadSystem<ThinkingDataComponent>
	{
		public override void Load(ThinkingDataComponent self)
		{
		}
	}
}
