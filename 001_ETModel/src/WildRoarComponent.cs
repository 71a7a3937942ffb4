namespace ETModel
{
	/// <summary>
	/// 荒野咆哮 (wild roar) of the dist: the race data, the timer of its week, when it unlocked here
	/// (and the day of the week that made a play day) and when the zone took it over, and the
	/// settlement timer of the next buff expiry with the legion it is set for.
	/// </summary>
	public class WildRoarComponent : SingleComponent<WildRoarComponent>
	{
		public WildRoarData Data;

		public ChainTimer Timer;

		public long UnlockTime;

		public int UnlockDay;

		/// <summary>
		/// From this time on the zone runs the race (cross mode).
		/// </summary>
		public long JoinZoneTime;

		/// <summary>
		/// 结算定时器ID
		/// </summary>
		public long SettlementId;

		/// <summary>
		/// 结算者
		/// </summary>
		public string SettlementGuid;

		protected override void OnDisposed()
		{
			Timer?.Dispose();
			Timer = null;
			Data?.Dispose();
			Data = null;
			base.OnDisposed();
		}
	}
}
