/*
 * Owns the ChainTimer on DestinyArenaComponent. Awake builds a new timer from DestinyArenaConfig
 * and starts it, and Load clears its handler. GetVersion derives the key that the cup code passes
 * to Api.Zone calls.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class DestinyArenaComponentAwakeSystem : AwakeSystem<DestinyArenaComponent>
	{
		public override void Awake(DestinyArenaComponent self)
		{
			DestinyArenaComponentSystem.Awake(self);
		}
	}

	[ObjectSystem]
	public class DestinyArenaComponentLoadSystem : LoadSystem<DestinyArenaComponent>
	{
		public override void Load(DestinyArenaComponent self)
		{
			DestinyArenaComponentSystem.Load(self);
		}
	}

	public static class DestinyArenaComponentSystem
	{
		public static void Awake(this DestinyArenaComponent self)
		{
			CreateTimer(self);
		}

		public static void Load(this DestinyArenaComponent self)
		{
			self.Timer?.SetHandler(null);
		}

		private static void CreateTimer(this DestinyArenaComponent self)
		{
			// The previous timer is disposed so the component holds only one.
			self.Timer?.Dispose();
			self.Timer = DestinyArenaConfig.CreateTimer();
			self.Timer.ConfigSkipLoop(true).ConfigSkipNode().Start();
		}

		/// <summary>
		/// Once the timer is at or past 8193, the version moves forward by 1209600. For example,
		/// StartTime 1000 gives 1210600; before that point it gives 1000.
		/// </summary>
		public static long GetVersion(this DestinyArenaComponent self)
		{
			return self.Timer.IsGreaterOrEqual(8193)
				? self.Timer.StartTime + 1209600L
				: self.Timer.StartTime;
		}
	}
}
