using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A started server takes back the game time a GM shifted before its last stop (after the Model's awake has set the level).
	/// </summary>
	[ObjectSystem]
	public class DebugComponentAwakeSystem : AwakeSystem<DebugComponent>
	{
		public override void Awake(DebugComponent self)
		{
			self.Init().Coroutine();
		}
	}
}
