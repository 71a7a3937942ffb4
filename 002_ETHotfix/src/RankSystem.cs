/*
 * Registers Awake and Load systems for RankComponent that call the component's own Awake and Load.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class RankComponentAwakeSystem : AwakeSystem<RankComponent>
	{
		public override void Awake(RankComponent self)
		{
			self.Awake();
		}
	}

	[ObjectSystem]
	public class RankComponentLoadSystem : LoadSystem<RankComponent>
	{
		public override void Load(RankComponent self)
		{
			self.Load();
		}
	}
}
