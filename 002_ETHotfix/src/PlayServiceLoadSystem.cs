/*
 * Hands the load event of a PlayServiceComponent straight to PlayServiceSystem.Load.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class PlayServiceLoadSystem : LoadSystem<PlayServiceComponent>
	{
		public override void Load(PlayServiceComponent self)
		{
			PlayServiceSystem.Load(self);
		}
	}
}
