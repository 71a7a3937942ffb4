/*
 * Sends both the awake and load events of a relic component to RelicComponentSystem.Load, so
 * creation and reload run the same setup.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class RelicComponentAwakeSystem : AwakeSystem<RelicComponent>
	{
		public override void Awake(RelicComponent self)
		{
			RelicComponentSystem.Load(self);
		}
	}

	[ObjectSystem]
	public class RelicComponentLoadSystem : LoadSystem<RelicComponent>
	{
		public override void Load(RelicComponent self)
		{
			RelicComponentSystem.Load(self);
		}
	}
}
