using ETModel;

namespace ETHotfix
{
	public static partial class PlayerSystem
	{
		/// <summary>
		/// Seconds between two heartbeats of a player (guessed).
		/// </summary>
		public const int HeartBeatPeriod = 60;

		/// <summary>
		/// Runs the HeartBeat event once the period has passed since the last heartbeat (the time the
		/// recycle checks) and starts the next period.
		/// </summary>
		public static async ETTask TryTriggerHeartBeat(this Player self)
		{
			int now = DateMgr.Game.Now;
			if (self.LastHeartBeatTime + HeartBeatPeriod > now)
			{
				return;
			}
			self.LastHeartBeatTime = now;
			await AsyncEvent.HeartBeat.Publish(self);
		}
	}
}
