using ETModel;

namespace ETHotfix
{
	public static partial class DestinyArenaCupMatchSystem
	{
		/// <summary>
		/// After a hotfix reload the timer calls the reloaded OnTimer.
		/// </summary>
		public static void Load(this DestinyArenaCupMatchComponent self)
		{
			self.Timer?.SetHandler(t => self.OnTimer(t));
		}

		/// <summary>
		/// Starts the cup's client timer, from the configured start or from the zone's version.
		/// </summary>
		private static void CreateTimer(this DestinyArenaCupMatchComponent self, long startTime = 0)
		{
			self.Timer?.Dispose();
			self.Timer = ZoneDestinyArenaCupConfig.StartClient(t => self.OnTimer(t), startTime);
		}
	}
}
