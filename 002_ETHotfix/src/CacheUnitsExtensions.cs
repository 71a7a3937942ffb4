/*
 * Keeps a cache of HeroData for heroes sitting in teams and recomputes team power from it. Units
 * enter the cache through UpCacheUnit, or through RefreshTeams for the teams listed in
 * CachedTeams. They leave through DownCacheUnit, but only once no team of the domain still holds
 * them. Team power adds up each cached hero's power, copying it onto the unit, plus configured
 * power for units that are neither heroes nor castles. Power is recomputed only for team 1 and the
 * CachedTeams numbers, and team 31 also reports its total as PVP power.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class CacheUnitsExtensions
    {
        /// <summary>
        /// These team numbers have their heroes cached and their power tracked; IsCachedTeam and
        /// UpdateUnitTeamPower add team 1 to this set.
        /// </summary>
        public static readonly List<int> CachedTeams = new List<int>
        {
            38,39,
            31,
            58,
            59,
            60
        };

        public static HeroData GetHero(this CacheUnits self, long iid)
        {
            // Has no side effects; returns null when the unit is not cached.
            return self.Caches.TryGetValue(iid, out var unit) ? unit : null;
        }

        public static List<HeroData> GetHeroes(this CacheUnits self, int classId)
        {
            var list = new List<HeroData>();
            foreach (var data in self.Caches)
            {
                // An entry with a null HeroData or Unit counts as UnitId 0, so it matches only a
                // classId of 0.
                if ((data.Value?.Unit?.UnitId ?? 0) != classId) continue;
                list.Add(data.Value);
            }

            return list;
        }

        public static void RefreshTeams(this CacheUnits self)
        {
            foreach (var teamNo in CachedTeams)
            {
                self.RefreshTeam(teamNo);
            }
        }

        public static void RefreshTeam(this CacheUnits self, int teamNo)
        {
            // Team numbers the domain does not have are skipped.
            var team = self.Domain.GetTeam(teamNo);
            if (team == null)
            {
                return;
            }

            foreach (var slot in team.IID2Slot.Values)
            {
                var unit = team.GetUnit(slot);
                // Only heroes are cached; other units in the team are left out.
                if (!unit.IsHero())
                {
                    continue;
                }

                self.UpCacheUnit(unit, teamNo);
            }
        }

        public static void UpCacheUnit(this CacheUnits self, UnitEns unit, int teamNo, bool isUpdatePower = false)
        {
            // A unit that is already cached is not rebuilt, so adding it again is harmless, and
            // the power update below still runs.
            if (!self.Caches.TryGetValue(unit.IID, out var hero))
            {
                self.AddCacheUnit(unit);
            }

            if (isUpdatePower)
            {
                // Power is recomputed only for tracked teams.
                if (!IsCachedTeam(teamNo)) return;
                self.UpdateTeamPower(teamNo);
            }
        }

        public static void DownCacheUnit(this CacheUnits self, UnitEns unit, int teamNo, bool isUpdate = false)
        {
            self.DownCacheUnit(unit.IID, teamNo, isUpdate);
        }

        public static void DownCacheUnit(this CacheUnits self, long iid, int teamNo, bool isUpdate = false)
        {
            // A unit leaving one team stays cached while any other team of the domain still holds
            // it. For example, a hero in teams 31 and 38 that is removed from 38 keeps its data.
            if (self.Caches.ContainsKey(iid))
            {
                bool hasUnit = false;
                foreach (TeamEns info in self.Domain.Teams.Values)
                {
                    if (!info.HasUnit(iid))
                        continue;
                    hasUnit = true;
                    break;
                }

                if (!hasUnit)
                {
                    self.RemoveCacheUnit(iid);
                }
            }

            // The power update runs whether or not the unit stayed cached.
            if (isUpdate)
            {
                if (!IsCachedTeam(teamNo)) return;
                self.UpdateTeamPower(teamNo);
            }
        }

        static void AddCacheUnit(this CacheUnits self, UnitEns unit)
        {
            // The HeroData is built with false as its second argument, then refreshed, then given
            // the domain's cultivation group values through its Attr, in that order.
            self.Caches.Add(unit.IID, HeroDataExtensions.Create(unit, false));
            self.Caches[unit.IID].Refresh();
            self.Domain.CultivateData.UpdateGroupsToHero(self.Caches[unit.IID].Attr);
        }

        static void RemoveCacheUnit(this CacheUnits self, long iid)
        {
            if (!self.Caches.TryGetValue(iid,out var hero))
            {
                return;
            }

            // The cache owns each HeroData, so the entry is disposed before it is removed.
            hero.Dispose();
            self.Caches.Remove(iid);
        }

        public static void UpdateUnitTeamPower(this CacheUnits self, long unitIID)
        {
            // A unit that is not cached cannot change team power, so nothing is done.
            if (!self.Caches.ContainsKey(unitIID)) return;

            foreach (var t in CachedTeams)
            {
                self.TryUpdateTeamPower(t, unitIID);
            }

            // Team 1 is not in CachedTeams, so it is checked separately.
            self.TryUpdateTeamPower(1, unitIID);
        }

        static void TryUpdateTeamPower(this CacheUnits self, int teamNo, long unitIID)
        {
            if (!self.CheckUnitInTeam(unitIID, teamNo))
                return;

            self.UpdateTeamPower(teamNo);
        }

        static bool CheckUnitInTeam(this CacheUnits self, long iid, int teamNo)
        {
            var team = self.Domain.GetTeam(teamNo);
            return team != null && team.HasUnit(iid);
        }

        static void UpdateTeamPower(this CacheUnits self, int teamNo)
        {
            var team = self.Domain.GetTeam(teamNo);
            long power = 0;

            var t = self.Domain.Team.Team;
            // Walks the team's unit iids; a hero missing from the cache adds nothing to the total.
            foreach (var iid in team.IID2Slot.Keys)
            {
                var unit = self.Domain.GetUnit(iid);
                if (unit.IsHero())
                {
                    var data = self.GetHero(iid);
                    if (data != null)
                    {
                        var value = data.Power.Power;
                        // The cached power is copied onto the unit, but only when the two differ.
                        if (unit.Power != value)
                            unit.Power = value;
                        power += value;
                    }
                }
                else if (!unit.IsCastle())
                {
                    // A non-hero unit adds the configured power for its UnitId and Quality;
                    // castles add nothing.
                    power += UnitPowerConfigCategory.Instance.GetPower(unit.UnitId, unit.Quality);
                }
            }

            team.Power = power;

            // Team 31's total is also passed to the domain through UpdatePvpPower.
            if (teamNo == 31)
            {
                self.Domain.UpdatePvpPower(power);
            }
        }

        public static bool IsCachedTeam(int teamNo)
        {
            return teamNo == 1 || CachedTeams.Contains(teamNo);
        }

        /// <summary>
        /// Lists each cached unit's UnitId followed by the integer value of each of its power
        /// modifiers, all in one error-level log.
        /// </summary>
        public static void Print(this CacheUnits self)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var d in self.Caches)
            {
                var data = d.Value;
                var unit = data.Unit;
                sb.AppendLine($"---{unit.UnitId}---");
                foreach (var m in data.Power.Modifiers)
                {
                    int value = (m as IntegerModifier<IReadOnlyValue>).Context.Value.int_value;
                    sb.AppendLine($"{value}");
                }
            }

            Log.Error(sb.ToString());
        }
    }
}
