/*
 * Keeps the runtime state of one camp-war play service: its data, timer handles, per-city and map
 * version counters, dirty city and faction sets, and pending battle reservations indexed both by
 * id and by member string. Version counters only grow, and they wrap from int.MaxValue back to 1,
 * so 0 stays the value for a city never touched or a map after reset. ClearRuntime cancels
 * reservation timeouts and then empties battles and map state. It leaves Data, Timer and the three
 * timer ids as they are.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class AreaCampWarService : IPlayService
    {
        public int Id { get; init; }

        public AreaCampWar Data;
        public ChainTimer Timer;
        public long TokenRecoverTimerId;
        public long IncomeSettleTimerId;
        public long DailyAutoGuardTimerId;

        /// <summary>
        /// Cities absent from this map read as version 0 through GetCityVersion.
        /// </summary>
        public readonly Dictionary<int, int> CityVersionById = new();
        public readonly HashSet<int> DirtyMapCities = new();
        public readonly HashSet<int> DirtyFactions = new();
        public readonly Dictionary<long, AreaCampWarBattleReservation> Battles = new();
        /// <summary>
        /// Maps a member string to a key of Battles; ClearRuntime clears both together.
        /// </summary>
        public readonly Dictionary<string, long> BattleIdByMember = new();
        public int MapVersion;
        public int PendingMapBaseVersion;
        public int PendingMapVersion;
        public bool PendingMapReload;
        public bool MapPushScheduled;
        public bool FactionPushScheduled;
        public CampWarPublicityData PublicityData;

        public int TouchMap()
        {
            // Example: 5 becomes 6, and int.MaxValue becomes 1 instead of overflowing to a
            // negative value.
            MapVersion = MapVersion == int.MaxValue ? 1 : MapVersion + 1;
            return MapVersion;
        }

        public int GetCityVersion(int cityId)
        {
            return CityVersionById.TryGetValue(cityId, out int version) ? version : 0;
        }

        public int TouchCity(int cityId)
        {
            int version = GetCityVersion(cityId);
            version = version == int.MaxValue ? 1 : version + 1;
            CityVersionById[cityId] = version;
            return version;
        }

        public void ClearMapRuntime()
        {
            MapVersion = 0;
            PendingMapBaseVersion = 0;
            PendingMapVersion = 0;
            PendingMapReload = false;
            MapPushScheduled = false;
            FactionPushScheduled = false;
            CityVersionById.Clear();
            DirtyMapCities.Clear();
            DirtyFactions.Clear();
        }

        public void ClearRuntime()
        {
            // Timeout timers are removed before the dictionaries are cleared, because afterwards
            // their ids can no longer be reached; an id of 0 means no timer was set.
            foreach (AreaCampWarBattleReservation reservation in Battles.Values)
            {
                if (reservation.TimeoutTimerId != 0)
                {
                    TimerComponent.Instance.Remove(reservation.TimeoutTimerId);
                }
            }
            Battles.Clear();
            BattleIdByMember.Clear();
            ClearMapRuntime();
            PublicityData = null;
        }
    }

    public sealed class AreaCampWarBattleReservation
    {
        public long Id;
        public int CityId;
        public int CityFactionId;
        public int BaseMapVersion;
        public int AttackerOldCityId;
        public string AttackerGuid;
        public string DefenderGuid;
        public bool IsDispatch;
        public int AttackTokenCost;
        public int MoveTokenCost;
        public int QuickMarchCost;
        public long AttackerPower;
        public long DefenderPower;
        public long ExpireTime;
        public long TimeoutTimerId;
        public bool IsConfirming;
    }
}
