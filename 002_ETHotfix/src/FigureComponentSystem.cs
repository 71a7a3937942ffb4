/*
 * Registers Awake and Load lifecycle systems for FigureComponent, each handing the component to
 * the matching FigureComponentSystem method.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class FigureComponentAwakeSystem : AwakeSystem<FigureComponent>
	{
		public override void Awake(FigureComponent self)
		{
			FigureComponentSystem.Awake(self);
		}
	}

	[ObjectSystem]
	public class FigureComponentLoadSystem : LoadSystem<FigureComponent>
	{
		public override void Load(FigureComponent self)
		{
			FigureComponentSystem.Load(self);
		}
	}
}
