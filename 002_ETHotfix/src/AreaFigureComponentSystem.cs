/*
 * Registers awake and load systems for AreaFigureComponent that forward each event to the matching
 * AreaFigureComponentSystem method.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
	[ObjectSystem]
	public class AreaFigureComponentAwakeSystem : AwakeSystem<AreaFigureComponent>
	{
		public override void Awake(AreaFigureComponent self)
		{
			AreaFigureComponentSystem.Awake(self);
		}
	}

	[ObjectSystem]
	public class AreaFigureComponentLoadSystem : LoadSystem<AreaFigureComponent>
	{
		public override void Load(AreaFigureComponent self)
		{
			AreaFigureComponentSystem.Load(self);
		}
	}

}
