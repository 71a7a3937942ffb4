using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 野俣咆哮赛: the zone's (cross server's) wild roar race.
	/// </summary>
	public static partial class ZoneWildRoarComponentSystem
	{
		/// <summary>
		/// Hot reload: the race's Timer and its settlement (SettlementTimer) would be pointed at the
		/// reloaded handlers; no file holds those handlers or makes the timer, so there is none to
		/// re-point (guessed from ZoneDestinyArenaComponentSystem.Load).
		/// </summary>
		public static void Load(this ZoneWildRoarComponent self)
		{
		}
	}
}
