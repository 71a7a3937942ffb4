/*
 * Reads and changes the camp war map for an area: cities, faction honor, member positions, focus
 * targets and election candidates, and turns those changes into client pushes. Request handlers
 * check stage and truce state first, then move members between cities through SetMemberCity and
 * ReturnMemberToBase. Those calls reach TouchMap, which bumps the map version and records dirty
 * cities so that a delayed push can send a patch or a full reload. Faction changes are gathered
 * the same way through TouchFaction and sent once per frame. Display fields such as name, icon and
 * power are refreshed through Api.Figure, and a failure there is logged and does not fail the
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
   /// <summary>
   /// 地域对应的余烬纷争代理服务
   /// </summary>
   public partial class AreaCampWarServiceProxy : AreaPlayServiceProxy, IAreaThemeController
   {
      /// <summary>
      /// Static delegate that CanReachFriendlyCity uses to read a city's current owner, with this
      /// proxy passed in as the context argument.
      /// </summary>
      private static readonly Func<AreaCampWarServiceProxy, int, int> s_CityFactionResolver = ResolveCityFactionId;
      /// <summary>
      /// Both mail strings are localized once, when the type is initialized, and reused by every
      /// later read.
      /// </summary>
      private static readonly string ElectionApplyRefundMailTitle = Mail.Localize(Mail_CampWarElectionApplyRefundTitle);
      private static readonly string ElectionApplyRefundMailContent = Mail.Localize(Mail_CampWarElectionApplyRefundContent);

      private sealed class CampWarGMAttackSummary
      {
         public int FactionCount;
         public int AttackCount;
         public int OccupiedCount;
         public int GarrisonCount;
      }

      private sealed class CampWarGMFrontier
      {
         public int LandingCityId;
         public int TargetCityId;
         public int Distance;
      }

      /// <summary>
      /// Returns the ActorIds that the figure data reports as online, and overwrites each member's
      /// display fields in place as a side effect. An empty input returns an empty set at once. If
      /// the resolve throws, the error is logged and the set is returned holding whatever was added
      /// before the failure.
      /// </summary>
      private async ETTask<HashSet<long>> ResolveDispatchMemberFiguresAsync(ICollection<CampWarDispatchMemberData> members)
      {
         HashSet<long> onlineActorIds = new HashSet<long>();
         if (members.Count <= 0) return onlineActorIds;
         try
         {
            await Api.Figure.ResolveAsync(members, data => RadixHelper.UID(data.ActorId), ApplyDispatchMemberFigure, onlineActorIds);
         }
         catch (Exception e)
         {
            Log.Error($"余烬纷争调遣候选补齐外观失败，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
         }
         return onlineActorIds;
      }

      /// <summary>
      /// Callback for Api.Figure.ResolveAsync. Each field keeps its current value when the figure
      /// lacks that key. A member counts as online only when "lont" is positive and not earlier
      /// than "loft": lont 100 with loft 90 is online, while lont 100 with loft 120 is not.
      /// </summary>
      private static void ApplyDispatchMemberFigure(HashSet<long> onlineActorIds, CampWarDispatchMemberData data, DData figure)
      {
         data.Dist = figure.QueryInt("dist", data.Dist);
         data.Name = figure.QueryString("n", data.Name);
         data.Icon = figure.QueryInt("ic", data.Icon);
         data.Frame = figure.QueryInt("hf", data.Frame);
         data.Level = figure.QueryInt("lv", data.Level);
         data.Power = figure.QueryLong("mpw", data.Power);
         long onlineTime = figure.QueryLong("lont", 0);
         if (onlineTime > 0 && onlineTime >= figure.QueryLong("loft", 0)) onlineActorIds.Add(data.ActorId);
      }

      /// <summary>
      /// Only the id and honor go into the map view of a faction. Both the full query and the
      /// dirty-faction push use this shape.
      /// </summary>
      private static CampWarFactionMapData BuildFactionMapData(AreaCampWarFaction faction)
      {
         return new CampWarFactionMapData
         {
            Id = faction.Id,
            Honor = faction.Honor,
         };
      }

      private CampWarCityDetailData BuildCityDetailData(AreaCampWarCity city, CampWarCityMemberData[] guards, CampWarCityMemberData[] stays)
      {
         return new CampWarCityDetailData
         {
            City = BuildCitySummaryData(city),
            Guards = guards,
            Stays = stays,
         };
      }

      /// <summary>
      /// Looks up each guid in the member store and skips guids that no longer resolve, then trims
      /// the array to the hits. For example, 3 guids with 1 missing give an array of 2, and all
      /// missing give the shared empty array rather than an array of nulls.
      /// </summary>
      private CampWarCityMemberData[] BuildCityMemberArray(IReadOnlyCollection<string> guids)
      {
         if (guids.Count <= 0) return Array.Empty<CampWarCityMemberData>();
         int count = 0;
         CampWarCityMemberData[] list = new CampWarCityMemberData[guids.Count];
         foreach (string guid in guids)
         {
            AreaCampWarMember member = self.Data.Members.GetMember(guid);
            if (member == null) continue;
            list[count++] = BuildCityMember(member);
         }
         if (count <= 0) return Array.Empty<CampWarCityMemberData>();
         if (count < list.Length) Array.Resize(ref list, count);
         return list;
      }

      /// <summary>
      /// A base city keeps no guard list of its own. Its guards are the owning faction's members
      /// whose CityId is 0, meaning they sit at home.
      /// </summary>
      private CampWarCityMemberData[] BuildBaseCityGuardArray(AreaCampWarCity city)
      {
         List<AreaCampWarMember> factionMembers = self.Data.Members.GetFactionMembers(city.FactionId);
         if (factionMembers.Count <= 0) return Array.Empty<CampWarCityMemberData>();
         int count = 0;
         CampWarCityMemberData[] list = new CampWarCityMemberData[factionMembers.Count];
         foreach (AreaCampWarMember member in factionMembers)
         {
            // A non-zero CityId means the member is out in another city, so they are left out of
            // the base list.
            if (member.CityId != 0) continue;
            list[count++] = BuildCityMember(member);
         }
         if (count <= 0) return Array.Empty<CampWarCityMemberData>();
         if (count < list.Length) Array.Resize(ref list, count);
         return list;
      }

      /// <summary>
      /// Same filter as BuildBaseCityGuardArray, but it only counts the members and builds nothing.
      /// </summary>
      private int CountBaseCityMembers(int factionId)
      {
         int count = 0;
         foreach (AreaCampWarMember member in self.Data.Members.GetFactionMembers(factionId))
         {
            if (member.CityId == 0) count++;
         }
         return count;
      }

      /// <summary>
      /// For a base city the counts are derived from faction membership: GuardCount is the number
      /// of members at home, and StayCount is the faction's total member count. For any other city
      /// both counts come from the city's own Guards and TempStayGuids lists.
      /// </summary>
      private CampWarCitySummaryData BuildCitySummaryData(AreaCampWarCity city)
      {
         bool baseCity = CampWarCityConfig.IsBaseCity(city.Id);
         int baseCityCount = baseCity ? self.Data.Members.GetFactionMembers(city.FactionId).Count : 0;
         return new CampWarCitySummaryData
         {
            Id = city.Id,
            FactionId = city.FactionId,
            LastBattleTime = city.LastBattleTime,
            CityVersion = self.GetCityVersion(city.Id),
            GuardCount = baseCity ? CountBaseCityMembers(city.FactionId) : city.Guards.Count,
            StayCount = baseCity ? baseCityCount : city.TempStayGuids.Count,
            DefeatedRobotCount = city.DefeatedRobotCount,
         };
      }

      /// <summary>
      /// Builds one summary per id, in the order the collection enumerates them. The array length
      /// equals cityIds.Count.
      /// </summary>
      private CampWarCitySummaryData[] BuildCitySummaryDataArray(ICollection<int> cityIds)
      {
         if (cityIds.Count <= 0) return Array.Empty<CampWarCitySummaryData>();
         int index = 0;
         CampWarCitySummaryData[] cities = new CampWarCitySummaryData[cityIds.Count];
         foreach (int cityId in cityIds)
         {
            AreaCampWarCity city = self.Data.Cities.GetCity(cityId);
            cities[index++] = BuildCitySummaryData(city);
         }
         return cities;
      }

      private CampWarMapSummaryData BuildMapData()
      {
         CampWarCitySummaryData[] cities = Array.Empty<CampWarCitySummaryData>();
         // Copies the city values into a list before iterating, so the count and the enumeration
         // use the same snapshot.
         List<AreaCampWarCity> mapCities = new(self.Data.Cities.Values);
         if (mapCities.Count > 0)
         {
            int index = 0;
            cities = new CampWarCitySummaryData[mapCities.Count];
            foreach (AreaCampWarCity city in mapCities)
            {
               cities[index++] = BuildCitySummaryData(city);
            }
         }
         return new CampWarMapSummaryData
         {
            Version = self.MapVersion,
            Cities = cities,
         };
      }

      /// <summary>
      /// Records a map change for the next delayed push and returns the new map version.
      /// PendingMapBaseVersion is captured only on the first touch after a flush, so the patch
      /// spans every change since the last push. A value of 0 for either id means "no city".
      /// </summary>
      private int TouchMap(int cityId = 0, int secondCityId = 0)
      {
         // PendingMapVersion is 0 only right after ClearPendingMapPush, which marks the start of a
         // new batch.
         if (self.PendingMapVersion <= 0)
         {
            self.PendingMapBaseVersion = self.MapVersion;
         }
         int version = self.TouchMap();
         self.PendingMapVersion = version;
         bool cityTouched = false;
         if (cityId > 0)
         {
            self.TouchCity(cityId);
            self.DirtyMapCities.Add(cityId);
            cityTouched = true;
         }
         // Skips the second id when it equals the first, so TouchMap(5, 5) touches city 5 once.
         if (secondCityId > 0 && secondCityId != cityId)
         {
            self.TouchCity(secondCityId);
            self.DirtyMapCities.Add(secondCityId);
            cityTouched = true;
         }
         // A touch with no city, or more dirty cities than MapPatchCityLimit, makes clients reload
         // the whole map instead of applying a per-city patch.
         if (!cityTouched || self.DirtyMapCities.Count > MapPatchCityLimit)
         {
            self.PendingMapReload = true;
         }
         // When the play is inactive, nothing is queued and all pending map state is dropped.
         if (self.Data.IsActive)
         {
            ScheduleMapChangedPush();
         }
         else
         {
            ClearPendingMapPush();
         }
         return version;
      }

      /// <summary>
      /// Ids of 0 or below are ignored. Dirty faction ids are gathered in a set until the frame-end
      /// flush, so touching the same faction twice still sends it once.
      /// </summary>
      private void TouchFaction(int factionId)
      {
         if (factionId <= 0) return;
         self.DirtyFactions.Add(factionId);
         if (self.Data.IsActive)
         {
            ScheduleFactionChangedPush();
         }
         else
         {
            ClearPendingFactionPush();
         }
      }

      private void ClearPendingMapPush()
      {
         self.PendingMapBaseVersion = 0;
         self.PendingMapVersion = 0;
         self.PendingMapReload = false;
         self.DirtyMapCities.Clear();
      }

      private void ClearPendingFactionPush()
      {
         self.DirtyFactions.Clear();
      }

      /// <summary>
      /// Debounces map pushes. The first touch starts one delayed flush, and any later touches
      /// before it runs only add to the pending state.
      /// </summary>
      private void ScheduleMapChangedPush()
      {
         if (self.MapPushScheduled) return;
         self.MapPushScheduled = true;
         FlushMapChangedPushAsync().Coroutine();
      }

      private void ScheduleFactionChangedPush()
      {
         if (self.FactionPushScheduled) return;
         self.FactionPushScheduled = true;
         // The flag is cleared before the flush runs, so a faction touched during or after the
         // flush schedules a new push.
         Game.PostFrame(() =>
         {
            self.FactionPushScheduled = false;
            try
            {
               FlushFactionChangedPush();
            }
            catch (Exception e)
            {
               Log.Error($"余烬纷争阵营摘要变更推送失败，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
            }
         });
      }

      /// <summary>
      /// Waits 1000 ms so that several map touches go out in a single patch. If the wait does not
      /// complete, nothing is pushed and the pending state stays for a later flush.
      /// </summary>
      private async ETVoid FlushMapChangedPushAsync()
      {
         try
         {
            bool completed = await TimerComponent.Instance.WaitAsync(1000);
            if (!completed) return;
            FlushMapChangedPush();
         }
         catch (Exception e)
         {
            Log.Error($"余烬纷争地图变更推送失败，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
         }
         finally
         {
            // Cleared in finally, so a cancelled wait or a thrown exception does not block later
            // scheduling.
            self.MapPushScheduled = false;
         }
      }

      /// <summary>
      /// The patch is built before the pending state is cleared, because BuildMapPatchData reads
      /// the base version, the reload flag and the dirty cities.
      /// </summary>
      private void FlushMapChangedPush()
      {
         int version = self.PendingMapVersion;
         if (version <= 0)
         {
            ClearPendingMapPush();
            return;
         }
         PushData(CampWarPushType.MapChanged, BuildMapPatchData(version));
         ClearPendingMapPush();
      }

      /// <summary>
      /// Copies the dirty set into an array before clearing it, and then pushes. A faction that is
      /// touched after the clear starts a new batch.
      /// </summary>
      private void FlushFactionChangedPush()
      {
         int count = self.DirtyFactions.Count;
         if (count <= 0) return;
         int index = 0;
         CampWarFactionMapData[] factions = new CampWarFactionMapData[count];
         foreach (int factionId in self.DirtyFactions)
         {
            factions[index++] = BuildFactionMapData(self.Data.Factions.GetFaction(factionId));
         }
         ClearPendingFactionPush();
         // Guessed: the factions' state (their honor on the map) goes out as the honor push.
         PushData(CampWarPushType.HonorChanged, factions);
      }

      /// <summary>
      /// City summaries are attached only for a partial patch. When Reload is set, clients get the
      /// two versions and the flag, and no city list.
      /// </summary>
      private CampWarMapPatchData BuildMapPatchData(int version)
      {
         CampWarMapPatchData patch = new CampWarMapPatchData
         {
            BaseVersion = self.PendingMapBaseVersion,
            Version = version,
            Reload = self.PendingMapReload,
         };
         if (self.DirtyMapCities.Count > 0 && !self.PendingMapReload)
         {
            patch.Cities = BuildCitySummaryDataArray(self.DirtyMapCities);
         }
         return patch;
      }

      /// <summary>
      /// Candidate numbers are 1-based positions in faction.Candidates. VoteCount comes from the
      /// CandidateVotes entry at the same index, so the two lists must stay parallel. The stored
      /// member fields are filled in first, and the figure service may then overwrite them.
      /// </summary>
      private async ETTask<CampWarCandidateData[]> BuildCandidatesAsync(AreaCampWarFaction faction)
      {
         List<int> votes = faction.CandidateVotes;
         List<string> candidateGuids = faction.Candidates;
         if (candidateGuids.Count <= 0) return Array.Empty<CampWarCandidateData>();
         CampWarCandidateData[] result = new CampWarCandidateData[candidateGuids.Count];
         for (int i = 0; i < candidateGuids.Count; i++)
         {
            string candidateGuid = candidateGuids[i];
            AreaCampWarMember member = self.Data.Members.GetMember(candidateGuid);
            result[i] = new CampWarCandidateData
            {
               CandidateNo = i + 1,
               Member = new RoleFigureInfo
               {
                  Guid = member.Guid,
                  ActorId = RadixHelper.UID(member.Guid),
                  Dist = member.Dist,
                  Name = member.Name,
                  Icon = member.Icon,
                  Frame = member.Frame,
                  Power = member.Power,
               },
               CandidateText = member.CandidateText,
               VoteCount = votes[i],
            };
         }
         await ResolveCandidateMemberFiguresAsync(result);
         return result;
      }

      /// <summary>
      /// A null or empty array is a no-op. If the resolve fails, the error is logged and the
      /// candidates keep the values taken from the member store.
      /// </summary>
      private async ETTask ResolveCandidateMemberFiguresAsync(CampWarCandidateData[] candidates)
      {
         if (candidates == null || candidates.Length <= 0)
         {
            return;
         }
         try
         {
            await Api.Figure.ResolveAsync(candidates, GetCandidateMemberGuid, ApplyCandidateFigure);
         }
         catch (Exception e)
         {
            Log.Error($"余烬纷争候选人外观补齐失败，service:{Id}，version:{self.Data.Profile.Version}\n{e}");
         }
      }

      private static string GetCandidateMemberGuid(CampWarCandidateData candidate)
      {
         return candidate.Member.Guid;
      }

      /// <summary>
      /// Same merge rule as ApplyDispatchMemberFigure: a missing key keeps the current value. This
      /// path also refreshes Title.
      /// </summary>
      private static void ApplyCandidateFigure(CampWarCandidateData candidate, DData figure)
      {
         RoleFigureInfo member = candidate.Member;
         member.Dist = figure.QueryInt("dist", member.Dist);
         member.Name = figure.QueryString("n", member.Name);
         member.Icon = figure.QueryInt("ic", member.Icon);
         member.Frame = figure.QueryInt("hf", member.Frame);
         member.Title = figure.QueryInt("tl", member.Title);
         member.Power = figure.QueryLong("mpw", member.Power);
      }

      /// <summary>
      /// Assumes Factions.Values enumerates exactly Factions.Count entries, because the array is
      /// sized from Count and filled by index.
      /// </summary>
      private CampWarFactionMapData[] BuildFactionMapDataArray()
      {
         CampWarFactionMapData[] factions = new CampWarFactionMapData[self.Data.Factions.Count];
         int index = 0;
         foreach (AreaCampWarFaction faction in self.Data.Factions.Values)
         {
            factions[index++] = BuildFactionMapData(faction);
         }
         return factions;
      }

      /// <summary>
      /// An unknown city reports faction 0.
      /// </summary>
      private int GetCityFactionId(int cityId)
      {
         AreaCampWarCity city = self.Data.Cities.GetCity(cityId);
         return city?.FactionId ?? 0;
      }

      /// <summary>
      /// CityId 0 means the member is at home, so this returns their faction's base city id. A null
      /// member gives 0.
      /// </summary>
      private int GetMemberCurrentCityId(AreaCampWarMember member)
      {
         if (member == null) return 0;
         return member.CityId > 0 ? member.CityId : CampWarCityConfig.GetBaseCityId(member.FactionId);
      }

      /// <summary>
      /// The target must already belong to the member's faction. CanReachFriendlyCity then checks
      /// the path from the member's current city and reads live ownership through
      /// s_CityFactionResolver.
      /// </summary>
      private bool CanMoveInFriendlyCities(AreaCampWarMember member, AreaCampWarCity targetCity)
      {
         if (member == null || targetCity == null || targetCity.FactionId != member.FactionId) return false;
         return CampWarCityConfig.CanReachFriendlyCity(GetMemberCurrentCityId(member), targetCity.Id, member.FactionId,
            this, s_CityFactionResolver);
      }

      private static int ResolveCityFactionId(AreaCampWarServiceProxy context, int cityId)
      {
         return context.GetCityFactionId(cityId);
      }

      /// <summary>
      /// A base city has no guard limit. Any other city accepts guards only while its guard count
      /// is below the configured limit.
      /// </summary>
      private bool CanGuardCity(AreaCampWarCity city)
      {
         return city != null && (CampWarCityConfig.IsBaseCity(city.Id) || city.Guards.Count < CampWarCityConfig.GetGuardLimit(city.Id));
      }

      /// <summary>
      /// An attack can start only from a city the member's own faction holds. The base city always
      /// qualifies. Another city qualifies only if the member is really listed there: in Guards for
      /// LocationType 1, or in TempStayGuids for LocationType 2.
      /// </summary>
      private AreaCampWarCity GetAttackStartCity(AreaCampWarMember member)
      {
         AreaCampWarCity city = self.Data.Cities.GetCity(GetMemberCurrentCityId(member));
         if (city == null || city.FactionId != member.FactionId) return null;
         if (CampWarCityConfig.IsBaseCity(city.Id)) return city;
         switch (member.LocationType)
         {
            case 1: return city.Guards.Contains(member.Guid) ? city : null;
            case 2: return city.TempStayGuids.Contains(member.Guid) ? city : null;
            default: return null;
         }
      }

      /// <summary>
      /// Removes the member from their old city lists before adding them to the new city. A base
      /// city is never added to a list: the member is stored as CityId 0 with LocationType 0. Any
      /// locationType other than 1 lands in the temporary stay list. Both the old and the new city
      /// are marked dirty.
      /// </summary>
      private void SetMemberCity(AreaCampWarMember member, AreaCampWarCity city, int locationType)
      {
         if (member == null || city == null) return;
         int oldCityId = member.CityId;
         RemoveFromCurrentCity(member);
         bool baseCity = CampWarCityConfig.IsBaseCity(city.Id);
         if (!baseCity)
         {
            if (locationType == 1) city.AddGuard(member.Guid); else city.AddTempStay(member.Guid);
         }
         member.CityId = baseCity ? 0 : city.Id;
         member.LocationType = baseCity ? 0 : locationType;
         TouchMap(oldCityId, city.Id);
      }

      private void RemoveFromCurrentCity(AreaCampWarMember member)
      {
         if (member.CityId <= 0) return;
         AreaCampWarCity city = self.Data.Cities.GetCity(member.CityId);
         if (city == null || CampWarCityConfig.IsBaseCity(city.Id)) return;
         city.RemoveGuard(member.Guid);
         city.RemoveTempStay(member.Guid);
      }

      /// <summary>
      /// Sends the member home and marks both the old city and the faction's base city dirty.
      /// DefenseLayer is reset only when the caller asks for it.
      /// </summary>
      private void ReturnMemberToBase(AreaCampWarMember member, bool resetDefenseLayer)
      {
         if (member == null) return;
         int oldCityId = member.CityId;
         RemoveFromCurrentCity(member);
         member.CityId = 0;
         member.LocationType = 0;
         if (resetDefenseLayer) member.DefenseLayer = 0;
         TouchMap(oldCityId, CampWarCityConfig.GetBaseCityId(member.FactionId));
      }

      /// <summary>
      /// Hands the city to the attacker's faction. baseCityId is read before FactionId changes, so
      /// it is the previous owner's base, which is where the temporary stayers are sent and which
      /// then gets marked dirty. Each stayer gets a position self-patch. ClearMembers then empties
      /// the city lists, and the attacker becomes the only guard.
      /// </summary>
      private void OccupyCity(AreaCampWarMember member, AreaCampWarCity city)
      {
         bool returnedMemberChanged = false;
         int baseCityId = CampWarCityConfig.GetBaseCityId(city.FactionId);
         foreach (string guid in city.TempStayGuids)
         {
            AreaCampWarMember stayMember = self.Data.Members.GetMember(guid);
            if (stayMember == null) continue;
            // Only the member's fields are reset here, because ClearMembers below empties the
            // city's own lists.
            stayMember.CityId = 0;
            stayMember.LocationType = 0;
            returnedMemberChanged = true;
            PushMemberActionResult(stayMember, BuildSelfPatch(stayMember, true, false, false), 0, 0, 0, 0, 0);
         }
         if (returnedMemberChanged) TouchMap(baseCityId, 0);
         city.FactionId = member.FactionId;
         city.OccupiedTime = DateMgr.Game.Now;
         city.LastBattleTime = DateMgr.Game.Now;
         city.DefeatedRobotCount = 0;
         city.ClearMembers();
         member.OccupyCount += 1;
         SetMemberCity(member, city, 1);
         // A city the faction now owns can no longer be one of its attack targets.
         RemoveOccupiedFocusCity(member.FactionId, city.Id);
      }

      /// <summary>
      /// Returns early when the city is not in focus, so no push goes out. Otherwise the filtered
      /// list is pushed only to that faction.
      /// </summary>
      private void RemoveOccupiedFocusCity(int factionId, int cityId)
      {
         AreaCampWarFaction faction = self.Data.Factions.GetFaction(factionId);
         int[] focusCities = faction.FocusCities;
         if (!ListHelper.Contains(focusCities, cityId)) return;
         int[] newFocusCities = focusCities.Where(value => value != cityId).ToArray();
         faction.FocusCities = newFocusCities;
         PushData(factionId, CampWarPushType.FocusChanged, newFocusCities);
      }

      /// <summary>
      /// The daily counter resets when the game's local day changes. For example, a member last
      /// counted on day 40 who attacks on day 41 has TodayAttackCount set to 0 and then to 1, while
      /// the lifetime AttackCount keeps growing.
      /// </summary>
      private static void AddAttackCount(AreaCampWarMember member, long now)
      {
         int today = DateMgr.Game.GetLocalDay(now);
         if (member.AttackCountDay != today)
         {
            member.AttackCountDay = today;
            member.TodayAttackCount = 0;
         }
         member.AttackCount += 1;
         member.TodayAttackCount += 1;
      }

      /// <summary>
      /// A LastBattleTime of 0 means the city has never been fought over. Otherwise the city counts
      /// as in battle until BATTLE_PROTECT_SECONDS have passed since that time.
      /// </summary>
      private static bool IsCityInBattle(AreaCampWarCity city, long now)
      {
         return city.LastBattleTime > 0 && now < city.LastBattleTime + CampWarCityConfig.BATTLE_PROTECT_SECONDS;
      }

      /// <summary>
      /// Fields is a bit mask telling the client which groups are set. A group that is left out
      /// keeps its default values in the patch.
      /// </summary>
      private CampWarMemberSelfPatchData BuildSelfPatch(AreaCampWarMember member, bool includePosition, bool includeAttackToken, bool includeMoveToken)
      {
         CampWarMemberSelfPatchData patch = new CampWarMemberSelfPatchData();
         if (includePosition)
         {
            patch.Fields |= CampWarMemberSelfPatchField.Position;
            patch.CityId = member.CityId;
            patch.LocationType = member.LocationType;
            patch.DefenseLayer = member.DefenseLayer;
         }
         if (includeAttackToken)
         {
            patch.Fields |= CampWarMemberSelfPatchField.AttackToken;
            patch.AttackToken = member.AttackToken;
            patch.PaidAttackToken = member.PaidAttackToken;
            patch.LastAttackTokenRecoverTime = self.Data.Profile.LastAttackTokenRecoverTime;
         }
         if (includeMoveToken)
         {
            patch.Fields |= CampWarMemberSelfPatchField.MoveToken;
            patch.MoveToken = member.MoveToken;
            patch.PaidMoveToken = member.PaidMoveToken;
            patch.LastMoveTokenRecoverTime = self.Data.Profile.LastMoveTokenRecoverTime;
         }
         return patch;
      }

      /// <summary>
      /// Version is the current MapVersion. The caller captures baseVersion before changing
      /// anything, so the patch covers that change. For example, with base 10, a move from city 3
      /// to city 7 that bumps the version to 11 gives a 10 to 11 patch with both summaries. A zero
      /// or repeated id is dropped.
      /// </summary>
      private CampWarMapPatchData BuildOperationMapPatch(int baseVersion, int cityId = 0, int secondCityId = 0)
      {
         CampWarCitySummaryData[] cities;
         if (cityId <= 0)
         {
            cities = secondCityId > 0
               ? new[] { BuildCitySummaryData(self.Data.Cities.GetCity(secondCityId)) }
               : Array.Empty<CampWarCitySummaryData>();
         }
         else if (secondCityId <= 0 || secondCityId == cityId)
         {
            cities = new[] { BuildCitySummaryData(self.Data.Cities.GetCity(cityId)) };
         }
         else
         {
            cities = new[]
            {
               BuildCitySummaryData(self.Data.Cities.GetCity(cityId)),
               BuildCitySummaryData(self.Data.Cities.GetCity(secondCityId)),
            };
         }
         return new CampWarMapPatchData
         {
            BaseVersion = baseVersion,
            Version = self.MapVersion,
            Cities = cities,
         };
      }

      /// <summary>
      /// Goes to every destination that PostDists reaches. The three-argument overload also tags
      /// the message with factionId.
      /// </summary>
      private DData PushData(int type, object payload)
      {
         DData pushData = new DData("type", type, "payload", payload);
         PostDists(IMSGID.AS2G_AREA_CAMPWAR_PUSH, pushData);
         return pushData;
      }

      private DData PushData(int factionId, int type, object payload)
      {
         DData pushData = new DData("factionId", factionId, "type", type, "payload", payload);
         PostDists(IMSGID.AS2G_AREA_CAMPWAR_PUSH, pushData);
         return pushData;
      }

      /// <summary>
      /// Tokens are recovered and income is settled before BuildMemberSelfData reads the member, so
      /// the snapshot holds current values.
      /// </summary>
      [ServerCommand((ushort)IMSGID.G2AS_AREA_CAMPWAR_QUERY_MAP)]
      public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_MAP(DData args)
      {
         DData error = CheckOpening();
         if (error != null) return error;
         error = CheckTruce();
         if (error != null) return error;
         AreaCampWarMember member = GetMember(args);
         if (!IsAssigned(member)) return ResponseUtil.CommonError("CampWar_NotAssigned");
         RecoverTokens(DateMgr.Game.Now);
         SettleIncome(DateMgr.Game.Now, false);
         AreaCampWarFaction faction = self.Data.Factions.GetFaction(member.FactionId);
         return new DData("self", BuildMemberSelfData(member), "map", BuildMapData(), "factions", BuildFactionMapDataArray(),
            "focusCities", faction.FocusCities);
      }

      /// <summary>
      /// For a base city the guard list is the faction's members at home and the stay list is
      /// always empty. Figure data is resolved for both arrays before the detail is built.
      /// </summary>
      [ServerCommand((ushort)IMSGID.G2AS_AREA_CAMPWAR_QUERY_CITY)]
      public async ETTask<DData> G2AS_AREA_CAMPWAR_QUERY_CITY(DData args)
      {
         DData error = CheckOpening();
         if (error != null) return error;
         error = CheckTruce();
         if (error != null) return error;
         AreaCampWarMember member = GetMember(args);
         if (!IsAssigned(member)) return ResponseUtil.CommonError("CampWar_NotAssigned");
         AreaCampWarCity city = self.Data.Cities.GetCity(args.QueryInt("city", 0));
         if (city == null) return ResponseUtil.CommonError("CampWar_CityInvalid");
         bool baseCity = CampWarCityConfig.IsBaseCity(city.Id);
         CampWarCityMemberData[] guards = baseCity ? BuildBaseCityGuardArray(city) : BuildCityMemberArray(city.Guards);
         CampWarCityMemberData[] stays = baseCity ? Array.Empty<CampWarCityMemberData>() : BuildCityMemberArray(city.TempStayGuids);
         await ResolveCityMemberFiguresAsync(guards);
         await ResolveCityMemberFiguresAsync(stays);
         return new DData("detail", BuildCityDetailData(city, guards, stays));
      }

      /// <summary>
      /// A request for the member's own base city sends them home at no cost. If they are already
      /// home, nothing changes and the current state comes back. For any other city, type 2 (the
      /// default) means guard (locationType 1), and any other type means a temporary stay
      /// (locationType 2).
      /// </summary>
      [ServerCommand((ushort)IMSGID.G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON)]
      public async ETTask<DData> G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON(DData args)
      {
         await ETTask.CompletedTask;
         DData error = CheckBattleStage();
         if (error != null) return error;
         error = CheckTruce();
         if (error != null) return error;
         RecoverTokens(DateMgr.Game.Now);
         AreaCampWarMember member = GetMember(args);
         AreaCampWarCity city = self.Data.Cities.GetCity(args.QueryInt("city", 0));
         if (city == null) return ResponseUtil.CommonError("CampWar_CityInvalid");
         bool baseCity = CampWarCityConfig.IsBaseCity(city.Id);
         bool ownBaseCity = baseCity && city.Id == CampWarCityConfig.GetBaseCityId(member.FactionId);
         if (ownBaseCity)
         {
            // A member who is in a battle cannot leave for home.
            if (IsMemberInBattle(member)) return ResponseUtil.CommonError("Battle_Exists_Other");
            if (member.CityId <= 0)
            {
               return new DData("cost", 0, "selfPatch", BuildSelfPatch(member, true, false, true),
                  "mapPatch", BuildOperationMapPatch(self.MapVersion, city.Id));
            }
            int returnBaseVersion = self.MapVersion;
            int returnFromCityId = member.CityId;
            SetMemberCity(member, city, 0);
            return new DData("cost", 0, "selfPatch", BuildSelfPatch(member, true, false, false),
               "mapPatch", BuildOperationMapPatch(returnBaseVersion, returnFromCityId, city.Id));
         }
         int type = args.QueryInt("type", 2);
         int locationType = type == 2 ? 1 : 2;
         if (!CanMoveInFriendlyCities(member, city)) return BuildDynamicCityFailure(args, city, "CampWar_CannotMove");
         // Repeating the member's current position is a no-op at cost 0. It still returns the move
         // token state and the city summary.
         if (member.CityId == city.Id && member.LocationType == locationType)
         {
            return new DData("cost", 0, "selfPatch", BuildSelfPatch(member, true, false, true),
               "mapPatch", BuildOperationMapPatch(self.MapVersion, city.Id));
         }
         if (IsMemberInBattle(member)) return ResponseUtil.CommonError("Battle_Exists_Other");
         if (locationType == 1 && !CanGuardCity(city)) return BuildDynamicCityFailure(args, city, "CampWar_GuardFull");
         // Guarding a city that is still inside its battle protection window costs 1 move token,
         // and every other move is free. For example, guarding a city fought over 10 seconds ago
         // costs 1, and a temporary stay there costs 0.
         int now = DateMgr.Game.Now;
         int cost = locationType == 1 && IsCityInBattle(city, now) ? 1 : 0;
         if (member.TotalMoveToken < cost) return ResponseUtil.CommonError("CampWar_MoveTokenLack");
         // The version and the old city are captured before ConsumeMoveToken and SetMemberCity, so
         // the returned map patch spans this move.
         int baseVersion = self.MapVersion;
         int fromCityId = member.CityId;
         ConsumeMoveToken(member, cost);
         SetMemberCity(member, city, locationType);
         return new DData("cost", cost, "selfPatch", BuildSelfPatch(member, true, false, cost > 0),
            "mapPatch", BuildOperationMapPatch(baseVersion, fromCityId, city.Id));
      }

      /// <summary>
      /// Replaces the faction's focus list with up to 3 distinct cities that the faction does not
      /// own. An empty or missing list clears the focus. The push payload is also returned as the
      /// response.
      /// </summary>
      [ServerCommand((ushort)IMSGID.G2AS_AREA_CAMPWAR_SET_FOCUS_TARGETS)]
      public async ETTask<DData> G2AS_AREA_CAMPWAR_SET_FOCUS_TARGETS(DData args)
      {
         await ETTask.CompletedTask;
         DData error = CheckBattleStage();
         if (error != null) return error;
         error = CheckTruce();
         if (error != null) return error;
         AreaCampWarMember member = GetMember(args);
         if (!HasCommandPermission(member)) return ResponseUtil.CommonError("CampWar_NoPermission");
         int[] cities = args.QueryIntArray("cities", false) ?? Array.Empty<int>();
         if (cities.Length > 3) return ResponseUtil.CommonError("CampWar_TargetInvalid");
         for (int i = 0; i < cities.Length; i++)
         {
            AreaCampWarCity city = self.Data.Cities.GetCity(cities[i]);
            if (city == null || city.FactionId == member.FactionId) return ResponseUtil.CommonError("CampWar_TargetInvalid");
            // Compares each id with the ids before it, so a list like [4, 9, 4] is rejected at the
            // second 4.
            for (int j = 0; j < i; j++)
            {
               if (cities[j] == cities[i]) return ResponseUtil.CommonError("CampWar_TargetInvalid");
            }
         }
         AreaCampWarFaction faction = self.Data.Factions.GetFaction(member.FactionId);
         faction.FocusCities = cities;
         return PushData(faction.Id, CampWarPushType.FocusChanged, cities);
      }
   }
}
