using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Both systems only forward to ZoneFigureComponentSystem, as the area's figure component's do.
	/// </summary>
	[ObjectSystem]
	public class ZoneFigureComponentAwakeSystem : AwakeSystem<ZoneFigureComponent>
	{
		public override void Awake(ZoneFigureComponent self)
		{
			ZoneFigureComponentSystem.Awake(self);
		}
	}

	[ObjectSystem]
	public class ZoneFigureComponentLoadSystem : LoadSystem<ZoneFigureComponent>
	{
		public override void Load(ZoneFigureComponent self)
		{
			ZoneFigureComponentSystem.Load(self);
		}
	}
}
