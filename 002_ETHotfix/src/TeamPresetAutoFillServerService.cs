/*
 * Auto-fills one team's unit slots and its shape, skill and engram layouts, either inside a saved
 * team preset (ctx 1) or on a live gameplay team (ctx 2). Both paths capture every team as a
 * snapshot DData and build a TeamPresetAutoFillRequest from three things: the target team's
 * current units, the units held by sibling teams and the unlocked slots. The request goes to
 * TeamPresetAutoFillService.Fill, and the returned slot-to-iid assignments are written into the
 * target snapshot. Peripheral layouts are then filled, starting from the castle team's current
 * setup and skipping items that sibling teams already use. The preset path re-validates the whole
 * preset and bumps its version; the gameplay path checks each new unit in a sandbox team, writes
 * the real team and rolls back on an exception.
 */
using System;
using System.Collections.Generic;
using ETConfig;
using ETModel;

namespace ETHotfix
{
    public static class TeamPresetAutoFillServerService
    {
        /// <summary>
        /// Values of the ctx argument that Fill dispatches on; any other value yields Data_Error.
        /// </summary>
        private const int PresetContext = 1;
        private const int GameplayContext = 2;
        /// <summary>
        /// System ids passed to player.IsUnlock; when one is locked, the matching layout limit
        /// becomes 0 and nothing of that kind is filled.
        /// </summary>
        private const int ShapeSystemId = 6;
        private const int CollectionSystemId = 7;
        private const int EngramForgeSystemId = 164;
        /// <summary>
        /// Used as the engram slot count once the engram system is unlocked, in place of a
        /// player-specific count; each slot from 1 up to this value is still checked with
        /// IsSlotUnlocked.
        /// </summary>
        private const int EngramForgeSlotMax = 4;
        /// <summary>
        /// Shape id that CollectPeripheralReferences never marks as taken, so other teams using it
        /// don't stop the target team from choosing it.
        /// </summary>
        private const int DefaultShape = 100;
        /// <summary>
        /// Sub-system and attribute pair sent together as one extra message after a gameplay fill
        /// changes the peripheral layout.
        /// </summary>
        private const int CultivateSubSystem = 11;
        private const long CultivateUpdateAttr = 51L;
        /// <summary>
        /// Extra-message id sent once per assigned slot, together with the real team's number.
        /// </summary>
        private const int TeamSlotChangeMessage = 53;

        /// <summary>
        /// Per-team slot caps. Enabled gates only the count fields; the No flags drop turret, armor
        /// and reinforcement slots from the target list even when Enabled is false. A default
        /// instance therefore offers every unlocked slot.
        /// </summary>
        private sealed class AutoFillSlotLimit
        {
            public bool Enabled { get; set; }
            public int HeroNum { get; set; }
            public int GuardNum { get; set; }
            public int ChargerNum { get; set; }
            public bool NoAssist { get; set; }
            public bool NoTurret { get; set; }
            public bool NoArmor { get; set; }
        }

        /// <summary>
        /// Entry point; the ctx value picks the preset or the gameplay path.
        /// </summary>
        public static DData Fill(Player player, DData args)
        {
            switch (args.QueryInt(DataKey.ctx))
            {
                case PresetContext:
                    return FillPreset(player, args);
                case GameplayContext:
                    return FillGameplay(player, args);
                default:
                    return ResponseUtil.CommonError(Constant.ErrorCode.Data_Error);
            }
        }

        /// <summary>
        /// Fills one team of a stored preset, or of a preset being created when id is 0 or less.
        /// The preset, version, unlock level and team index are checked before any snapshot work,
        /// and the whole preset is validated both before and after the fill. Only an existing
        /// preset is saved and has its Version raised; a new preset is never stored here, and the
        /// filled team is just returned.
        /// </summary>
        private static DData FillPreset(Player player, DData args)
        {
            var presetId = args.QueryLong(DataKey.id);
            var preset = TeamPresetServerService.GetPreset(player, presetId);
            var isCreate = presetId <= 0;
            if (!isCreate && preset == null)
            {
                return ResponseUtil.CommonError(Error.TeamPreset_NotFound);
            }

            // A new preset takes its team count from tc; an existing one ignores tc and uses its
            // own count.
            var teamCount = isCreate ? args.QueryInt(DataKey.tc) : preset.TeamCount;
            // Version checking applies only to existing presets, so a stale version is rejected
            // before anything changes.
            var error = isCreate ? null : TeamPresetServerService.ValidateVersion(preset, args.QueryInt(DataKey.v));
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            error = TeamPresetServerService.ValidateUnlocked(player, teamCount);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            var teamIndex = args.QueryInt(DataKey.ti);
            // teamIndex must lie in [0, teamCount); with teamCount 0 every index fails here.
            if (teamIndex < 0 || teamIndex >= teamCount)
            {
                return ResponseUtil.CommonError(Error.TeamPreset_InvalidTeamCount);
            }

            // A client-supplied team list t wins over the stored teams. When t is absent, a create
            // request falls back to an empty list, which then fails the count check below for any
            // team count that passed the index check.
            var sourceSnapshots = args.QueryDataList(DataKey.t, false);
            var snapshots = sourceSnapshots == null
                ? TeamPresetServerService.NormalizeSnapshots(preset?.Teams ?? new List<DData>())
                : TeamPresetServerService.NormalizeSnapshots(sourceSnapshots);
            if (snapshots.Count != teamCount)
            {
                return ResponseUtil.CommonError(Error.TeamPreset_InvalidTeamCount);
            }
            // The cleaned list, not the input, is what gets validated, filled, returned and saved.
            snapshots = TeamPresetServerService.RemoveAssistHeroReferences(player.Role, snapshots);

            // Pre-fill validation across all teams: a preset that already has blocking conflicts
            // is reported as is, without running the fill.
            var conflicts = TeamPresetServerService.ValidateSnapshots(player, preset?.PresetId ?? 0, teamCount, snapshots);
            if (conflicts.HasBlock)
            {
                return TeamPresetServerService.ConflictResponse(conflicts, false);
            }

            // persistentPreset true makes candidate availability use CanUseInPreset rather than
            // the live take-on checks; slot caps come from the team-count config.
            var result = TeamPresetAutoFillService.Fill(BuildRequest(player, snapshots, teamIndex, CreatePresetSlotLimit(teamCount), true));
            if (result.Conflicts.HasBlock)
            {
                // A blocked fill returns its conflicts and proposed assignments with no snapshot
                // and leaves the preset untouched; for a new preset the version is 0, so v is
                // omitted.
                return Response(result, preset?.Version ?? 0);
            }

            // The wrapper edits the team at teamIndex; that same list entry is what is later
            // returned and stored.
            var target = new TeamPresetSnapshot(snapshots[teamIndex]);
            ApplyAssignments(player, target, result.Assignments);
            // Peripheral layouts are filled after the unit slots and use the team-count config's
            // limits.
            ApplyPeripheralAssignments(player, snapshots, teamIndex, teamCount);
            // The second validation catches conflicts that the fill or the peripheral step
            // introduced; they are merged into the fill's list, sorted, and the preset is not
            // saved.
            var presetConflictResult = TeamPresetServerService.ValidateSnapshots(player, preset?.PresetId ?? 0, teamCount, snapshots);
            if (presetConflictResult.HasBlock)
            {
                result.Conflicts.AddRange(presetConflictResult.Items);
                result.Conflicts.Sort();
                return Response(result, preset?.Version ?? 0);
            }
            // Creation returns the filled team with version 0, so the response carries no v.
            if (isCreate)
            {
                return Response(result, 0, snapshots[teamIndex]);
            }

            // Saving replaces all teams, marks the schema as V2 and bumps Version; the new value
            // is returned as v.
            preset.Teams = snapshots;
            preset.SchemaVersion = TeamPresetSnapshot.SchemaVersionV2;
            preset.Version++;
            return Response(result, preset.Version, snapshots[teamIndex]);
        }

        /// <summary>
        /// Fills one live team among those ResolveTeamConfigs returns for the request. Every team
        /// in that set is captured as a snapshot so that sibling teams count as occupied; the
        /// target must exist and not be locked. After the fill, each new unit is checked against
        /// the team rules in a sandbox. Only then are the real team's slots and peripheral layout
        /// overwritten, with a rollback if that throws.
        /// </summary>
        private static DData FillGameplay(Player player, DData args)
        {
            var configs = TeamPresetServerService.ResolveTeamConfigs(player, args);
            var teamIndex = args.QueryInt(DataKey.ti);
            if (configs == null || teamIndex < 0 || teamIndex >= configs.Count)
            {
                return ResponseUtil.CommonError(Error.TeamPreset_InvalidTeamCount);
            }

            var snapshots = new List<DData>(configs.Count);
            for (var i = 0; i < configs.Count; i++)
            {
                // A missing team anywhere in the set aborts the whole fill, not just that entry.
                var team = player.Role.Teams.Get(configs[i].Id);
                if (team == null)
                {
                    return ResponseUtil.CommonError(Error.Team_Query_Null);
                }
                snapshots.Add(TeamPresetSnapshotService.Capture(player.Role, team, configs[i].TeamType).Data);
            }

            var realTeam = player.Role.Teams.Get(configs[teamIndex].Id);
            // realTeam was already fetched non-null in the loop above, so only the lock needs
            // checking.
            if (realTeam.Lock)
            {
                return ResponseUtil.CommonError(Error.Team_Lock);
            }

            // persistentPreset false: availability needs CanTakeOn and no spirit realm link, and
            // slot caps come from this team's own config.
            var request = BuildRequest(player, snapshots, teamIndex, CreateGameplaySlotLimit(configs[teamIndex]), false);
            var result = TeamPresetAutoFillService.Fill(request);
            if (result.Conflicts.HasBlock)
            {
                return Response(result, 0);
            }

            var target = new TeamPresetSnapshot(snapshots[teamIndex]);
            ApplyAssignments(player, target, result.Assignments);
            var config = configs[teamIndex];
            // Shape and collection skill counts are capped by the team config only when its limit
            // flag is set; otherwise the player's unlocked count applies.
            var shapeSkillLimit = GetShapeSkillLimit(
                player,
                config.CastleSkill,
                config.IsLimitCastleSkill);
            var collectionSkillLimit = GetCollectionSkillLimit(
                player,
                config.CollectSkill,
                config.IsLimitCollectSkill);
            // Engram slots are capped only when EngramSkill is positive; 0 means up to
            // EngramForgeSlotMax once the system is unlocked. E.g. EngramSkill 2 with the system
            // unlocked gives min(4, 2) = 2.
            var engramSkillLimit = GetEngramSkillLimit(
                player,
                config.EngramSkill,
                config.EngramSkill > 0);
            ApplyPeripheralAssignments(player, snapshots, teamIndex, shapeSkillLimit, collectionSkillLimit, engramSkillLimit);
            // Rule validation runs on the filled snapshot before the real team is touched, so a
            // rejected unit leaves the team unchanged.
            var ruleConflict = ValidateGameplayAssignments(player, realTeam, target, result.Assignments, out var conflictSlot, out var conflictIid);
            if (ruleConflict != TeamPresetConflictCode.None)
            {
                // The first failing slot becomes a Block conflict tagged with that slot, the unit
                // iid and the team type.
                result.Conflicts.Add(new ETModel.TeamPresetConflictItem
                {
                    Code = ruleConflict,
                    Severity = TeamPresetConflictSeverity.Block,
                    TeamIndex = teamIndex,
                    Slot = conflictSlot,
                    UnitIid = conflictIid,
                    TargetTeamType = (int)configs[teamIndex].TeamType
                });
                result.Conflicts.Sort();
                return Response(result, 0);
            }

            // Taken before any write to the real team, this is the rollback point for both slots
            // and peripheral layout.
            var originalSnapshot = TeamPresetSnapshotService.Capture(player.Role, realTeam, configs[teamIndex].TeamType);
            var peripheralChanged = false;
            try
            {
                // Slots are cloned so the real team doesn't share the snapshot's DData;
                // RefreshSlots runs right after each Slots assignment, here and in the rollback.
                realTeam.Slots = TeamPresetSnapshotService.CloneData(target.Slots) ?? new DData();
                TeamEnsExtension.RefreshSlots(realTeam);
                // Only units that joined or left the team are refreshed, found by comparing the
                // original and new slot contents.
                RefreshGameplaySlotChanges(player, realTeam, originalSnapshot.Slots, realTeam.Slots);
                // Returns whether the peripheral layout changed, which decides the engram
                // attribute refresh below.
                peripheralChanged = TeamPresetApplyServerService.ApplyPeripheralLayout(
                    player, realTeam, configs[teamIndex].TeamType, target);
            }
            catch (Exception error)
            {
                // The rollback mirrors the apply. The half-applied slots are kept to compute the
                // reverse slot changes, then the original slots and peripheral layout are
                // restored. Only the error type is logged before Data_Error is returned.
                var failedSlots = TeamPresetSnapshotService.CloneData(realTeam.Slots) ?? new DData();
                realTeam.Slots = TeamPresetSnapshotService.CloneData(originalSnapshot.Slots) ?? new DData();
                TeamEnsExtension.RefreshSlots(realTeam);
                RefreshGameplaySlotChanges(player, realTeam, failedSlots, originalSnapshot.Slots);
                TeamPresetApplyServerService.ApplyPeripheralLayout(
                    player, realTeam, configs[teamIndex].TeamType, originalSnapshot);
                Log.Error($"TeamPreset auto fill rollback: team={realTeam.No}, error={error.GetType().Name}");
                return ResponseUtil.CommonError(Constant.ErrorCode.Data_Error);
            }

            // Engram forge item attributes are recomputed, and the client told, only when the
            // peripheral layout actually changed.
            if (peripheralChanged)
            {
                PlayerCultivateDataExtensions.RefreshEngramForgeItemAttr(player.Role.CultivateData);
                player.AddExtraMessage(CultivateSubSystem, CultivateUpdateAttr);
            }
            // One slot-change message per assigned slot; slots that kept their units send none.
            foreach (var slot in result.Assignments.Keys)
            {
                player.AddExtraMessage(TeamSlotChangeMessage, realTeam.No, slot);
            }
            // Live fills have no preset version, so v is omitted.
            return Response(result, 0);
        }

        /// <summary>
        /// Compares two slot maps by unit iid and calls RefreshSlotChange for each unit that left
        /// (with its old slot) or joined (with its new slot). A unit present in both maps gets no
        /// call, even if it moved slot. E.g. old {1:A, 2:B} and new {1:A, 3:C} refresh B at slot 2
        /// and C at slot 3.
        /// </summary>
        private static void RefreshGameplaySlotChanges(Player player, TeamEns team, DData oldSlots, DData newSlots)
        {
            var oldUnits = new Dictionary<long, int>();
            var newUnits = new Dictionary<long, int>();
            CollectGameplayUnitSlots(oldSlots, oldUnits);
            CollectGameplayUnitSlots(newSlots, newUnits);
            foreach (var item in oldUnits)
            {
                if (!newUnits.ContainsKey(item.Key))
                {
                    player.Role.Team.RefreshSlotChange(team.No, item.Value, item.Key);
                }
            }
            foreach (var item in newUnits)
            {
                if (!oldUnits.ContainsKey(item.Key))
                {
                    player.Role.Team.RefreshSlotChange(team.No, item.Value, item.Key);
                }
            }
        }

        /// <summary>
        /// Builds an iid to slot number map from a slot DData, skipping entries with iid 0 or less;
        /// if one iid sits in two slots, the later key wins. A null map adds nothing.
        /// </summary>
        private static void CollectGameplayUnitSlots(DData slots, Dictionary<long, int> result)
        {
            if (slots == null)
            {
                return;
            }
            foreach (var key in slots.Keys)
            {
                var iid = slots.QueryLong(key);
                if (iid > 0)
                {
                    result[iid] = UnitSlotConfig.KEY(key);
                }
            }
        }

        /// <summary>
        /// Assembles the auto-fill input in this order: the target team's current units, the units
        /// and hero configs taken by the other teams, the target slots allowed by the limit, then
        /// one candidate per owned unit of an auto-fill type. Units without a config are skipped.
        /// </summary>
        private static TeamPresetAutoFillRequest BuildRequest(Player player, List<DData> snapshots, int teamIndex,
            AutoFillSlotLimit limit, bool persistentPreset)
        {
            var request = new TeamPresetAutoFillRequest();
            var target = new TeamPresetSnapshot(snapshots[teamIndex]);
            AddExisting(player, target, request);
            AddOccupied(player, snapshots, teamIndex, request);
            AddTargetSlots(player, target, limit, request);
            foreach (var unit in player.Role.UnitContainer.Values)
            {
                var config = unit.Config();
                if (config == null || !IsAutoFillUnit(config.UnitType))
                {
                    continue;
                }
                var isHero = config.UnitType.IsHero();
                // Non-hero candidates get Star from quality with ExQuality, their raw Level,
                // ForcePriority 0 and role 0; heroes use hero star, resonance-aware level, race
                // priority and their role. IsAvailable depends on the path: presets use
                // CanUseInPreset, while live teams need CanTakeOn and a SpiritRealmLinked of 0 or
                // less. Team rules are checked afterwards in ValidateGameplayAssignments on the
                // live path.
                request.Candidates.Add(new TeamPresetAutoFillCandidate
                {
                    Iid = unit.IID,
                    ConfigId = unit.UnitId,
                    Star = isHero ? SingleComponent<CollectionUtil>.Instance.GetHeroQualityStar(unit.Quality) : UnitQualityConfigCategory.Instance.GetQualityNo(unit.Quality, (int)config.ExQuality),
                    Level = isHero ? GetEffectiveSortLevel(player, unit) : unit.Level,
                    ForcePriority = isHero ? GetForcePriority(config.UnitRace) : 0,
                    IsLimited = isHero && config.IsLimitDraw,
                    Role = (TeamPresetAutoFillRole)(isHero ? GetRole(config) : 0),
                    UnitKind = GetUnitKind(config.UnitType),
                    IsConfigUnique = isHero,
                    IsAvailable = persistentPreset
                        ? TeamUnitUpRuleService.CanUseInPreset(unit)
                        : unit.CanTakeOn() && unit.SpiritRealmLinked <= 0,
                    IsRuleAllowed = true
                });
            }
            return request;
        }

        /// <summary>
        /// Preset caps come from the config for this team count, and Enabled is true whenever that
        /// config exists. No config gives a default limit, so every unlocked slot is offered.
        /// </summary>
        private static AutoFillSlotLimit CreatePresetSlotLimit(int teamCount)
        {
            var config = TeamPresetConfigCategory.Instance.GetConfig(teamCount);
            return config == null
                ? new AutoFillSlotLimit()
                : new AutoFillSlotLimit
                {
                    Enabled = true,
                    HeroNum = config.HeroNum,
                    GuardNum = config.GuardNum,
                    ChargerNum = config.ChargerNum,
                    NoAssist = config.NoAssist,
                    NoTurret = config.NoTurret,
                    NoArmor = config.NoArmor
                };
        }

        /// <summary>
        /// Live team caps use the team's own config, with IsLimitNum deciding whether the counts
        /// apply; the No flags apply either way.
        /// </summary>
        private static AutoFillSlotLimit CreateGameplaySlotLimit(RoleTeamConfig config)
        {
            return config == null
                ? new AutoFillSlotLimit()
                : new AutoFillSlotLimit
                {
                    Enabled = config.IsLimitNum,
                    HeroNum = config.HeroNum,
                    GuardNum = config.GuardNum,
                    ChargerNum = config.ChargerNum,
                    NoAssist = config.NoAssist,
                    NoTurret = config.NoTurret,
                    NoArmor = config.NoArmor
                };
        }

        /// <summary>
        /// Records the target team's current auto-fill units by slot: every one in ExistingUnits,
        /// heroes also in ExistingConfigIds, and heroes outside reinforcement slots also in
        /// ExistingRoles. Entries with no iid, a unit the player doesn't own, or a non auto-fill
        /// type are skipped.
        /// </summary>
        private static void AddExisting(Player player, TeamPresetSnapshot snapshot, TeamPresetAutoFillRequest request)
        {
            if (snapshot.Slots == null)
            {
                return;
            }
            foreach (var key in snapshot.Slots.Keys)
            {
                var slot = UnitSlotConfig.KEY(key);
                var iid = snapshot.Slots.QueryLong(key);
                var unit = player.GetUnit(iid);
                if (iid <= 0 || unit == null || !IsAutoFillUnit(unit.Config().UnitType))
                {
                    continue;
                }
                request.ExistingUnits[slot] = iid;
                if (unit.Config().UnitType.IsHero())
                {
                    request.ExistingConfigIds[slot] = unit.UnitId;
                }
                if (unit.Config().UnitType.IsHero())
                {
                    var slotConfig = UnitSlotConfigCategory.Instance.Get(slot);
                    if (slotConfig?.UnitType != UnitType.Reinforcements)
                    {
                        request.ExistingRoles[slot] = GetRole(unit.Config());
                    }
                }
            }
        }

        /// <summary>
        /// Adds every auto-fill unit held by any team other than the target to OccupiedIids, and
        /// the config ids of the heroes among them to OccupiedConfigIds.
        /// </summary>
        private static void AddOccupied(Player player, List<DData> snapshots, int targetIndex, TeamPresetAutoFillRequest request)
        {
            for (var teamIndex = 0; teamIndex < snapshots.Count; teamIndex++)
            {
                if (teamIndex == targetIndex)
                {
                    continue;
                }
                var slots = new TeamPresetSnapshot(snapshots[teamIndex]).Slots;
                if (slots == null)
                {
                    continue;
                }
                foreach (var key in slots.Keys)
                {
                    var iid = slots.QueryLong(key);
                    var unit = player.GetUnit(iid);
                    if (iid <= 0 || unit == null || !IsAutoFillUnit(unit.Config().UnitType))
                    {
                        continue;
                    }
                    request.OccupiedIids.Add(iid);
                    if (unit.Config().UnitType.IsHero())
                    {
                        request.OccupiedConfigIds.Add(unit.UnitId);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the player's unlocked slots into four groups, each ordered by id: guard, charger,
        /// general (army, plus turret and armor unless excluded) and reinforcement. Slots of any
        /// other type never become targets.
        /// </summary>
        private static void AddTargetSlots(Player player, TeamPresetSnapshot snapshot, AutoFillSlotLimit limit,
            TeamPresetAutoFillRequest request)
        {
            var guardSlots = new List<int>();
            var chargerSlots = new List<int>();
            var generalSlots = new List<int>();
            var auxiliarySlots = new List<int>();
            foreach (var config in UnitSlotConfigCategory.Instance.Values)
            {
                if (!player.IsSlotUnlock(config.Id))
                {
                    continue;
                }
                if (config.UnitType == UnitType.Guard)
                {
                    guardSlots.Add(config.Id);
                }
                else if (config.UnitType == UnitType.Charger)
                {
                    chargerSlots.Add(config.Id);
                }
                else if (config.UnitType == UnitType.Army ||
                         (config.UnitType == UnitType.Turret && !limit.NoTurret) ||
                         (config.UnitType == UnitType.Armor && !limit.NoArmor))
                {
                    generalSlots.Add(config.Id);
                }
                else if (config.UnitType == UnitType.Reinforcements && !limit.NoAssist)
                {
                    auxiliarySlots.Add(config.Id);
                }
            }
            guardSlots.Sort();
            chargerSlots.Sort();
            generalSlots.Sort();
            auxiliarySlots.Sort();

            // Without an enabled limit, every guard and charger slot is a target. HeroNum above 0
            // replaces the per-kind caps with one shared total. Otherwise GuardNum and ChargerNum
            // cap each kind, and a 0 there means no empty slot of that kind is offered.
            var guardLimit = guardSlots.Count;
            var chargerLimit = chargerSlots.Count;
            var totalLimit = guardLimit + chargerLimit;
            if (limit.Enabled)
            {
                if (limit.HeroNum > 0)
                {
                    totalLimit = limit.HeroNum;
                }
                else
                {
                    guardLimit = Math.Min(guardLimit, limit.GuardNum);
                    chargerLimit = Math.Min(chargerLimit, limit.ChargerNum);
                }
            }
            // E.g. with 3 guard and 2 charger slots, HeroNum 3 allows three hero slots in total
            // across both kinds; HeroNum 0 with GuardNum 2 and ChargerNum 1 allows two guard slots
            // and one charger slot.
            if (limit.Enabled && limit.HeroNum > 0)
            {
                AddCombinedSlots(snapshot, guardSlots, chargerSlots, totalLimit, request);
            }
            else
            {
                AddLimitedSlots(snapshot, guardSlots, guardLimit, TeamPresetAutoFillUnitKind.Guard, TeamPresetAutoFillRole.Any, request);
                AddLimitedSlots(snapshot, chargerSlots, chargerLimit, TeamPresetAutoFillUnitKind.Charger, TeamPresetAutoFillRole.Vanguard, request);
            }
            // General slots have no count cap.
            for (var i = 0; i < generalSlots.Count; i++)
            {
                AddSlot(generalSlots[i], request);
            }
            // Only the lowest-id unlocked reinforcement slot is offered.
            if (auxiliarySlots.Count > 0)
            {
                request.TargetSlots.Add(new TeamPresetAutoFillSlot
                {
                    Slot = auxiliarySlots[0],
                    AllowedUnitKind = TeamPresetAutoFillUnitKind.Reinforcement,
                    AllowedRole = TeamPresetAutoFillRole.Any
                });
            }
        }

        /// <summary>
        /// Keeps every occupied guard or charger slot, then adds empty ones, guards before
        /// chargers, until the total reaches limit; occupied slots are kept even above the limit.
        /// E.g. guards [1,2,3], chargers [4,5], limit 3 and slot 4 occupied give targets 4, 1, 2.
        /// </summary>
        private static void AddCombinedSlots(TeamPresetSnapshot snapshot, List<int> guards,
            List<int> chargers, int limit, TeamPresetAutoFillRequest request)
        {
            var occupied = new List<int>();
            var empty = new List<int>();
            AddByOccupancy(snapshot, guards, occupied, empty);
            AddByOccupancy(snapshot, chargers, occupied, empty);
            var emptyLimit = Math.Max(0, limit - occupied.Count);
            for (var i = 0; i < occupied.Count; i++)
            {
                AddSlot(occupied[i], request);
            }
            for (var i = 0; i < empty.Count && i < emptyLimit; i++)
            {
                AddSlot(empty[i], request);
            }
        }

        /// <summary>
        /// Splits slots by whether the snapshot holds a positive iid there, keeping the source
        /// order; a null Slots map makes every slot empty.
        /// </summary>
        private static void AddByOccupancy(TeamPresetSnapshot snapshot, List<int> source,
            List<int> occupied, List<int> empty)
        {
            for (var i = 0; i < source.Count; i++)
            {
                var key = UnitSlotConfig.KEY(source[i]);
                if ((snapshot.Slots?.QueryLong(key) ?? 0) > 0)
                {
                    occupied.Add(source[i]);
                }
                else
                {
                    empty.Add(source[i]);
                }
            }
        }

        /// <summary>
        /// Same occupancy rule as AddCombinedSlots but for one kind, with the kind and role fixed
        /// by the caller. E.g. 4 guard slots, limit 2 and 3 occupied: the 3 occupied stay and no
        /// empty slot is added.
        /// </summary>
        private static void AddLimitedSlots(TeamPresetSnapshot snapshot, List<int> slots, int limit,
            TeamPresetAutoFillUnitKind kind, TeamPresetAutoFillRole role, TeamPresetAutoFillRequest request)
        {
            var occupied = new List<int>();
            var empty = new List<int>();
            AddByOccupancy(snapshot, slots, occupied, empty);
            var emptyLimit = Math.Max(0, limit - occupied.Count);
            for (var i = 0; i < occupied.Count; i++)
            {
                request.TargetSlots.Add(new TeamPresetAutoFillSlot { Slot = occupied[i], AllowedUnitKind = kind, AllowedRole = role });
            }
            for (var i = 0; i < empty.Count && i < emptyLimit; i++)
            {
                request.TargetSlots.Add(new TeamPresetAutoFillSlot { Slot = empty[i], AllowedUnitKind = kind, AllowedRole = role });
            }
        }

        /// <summary>
        /// The kind comes from the slot's configured type through GetUnitKind; only charger slots
        /// ask for the Vanguard role.
        /// </summary>
        private static void AddSlot(int slot, TeamPresetAutoFillRequest request)
        {
            var config = UnitSlotConfigCategory.Instance.Get(slot);
            request.TargetSlots.Add(new TeamPresetAutoFillSlot
            {
                Slot = slot,
                AllowedUnitKind = GetUnitKind(config.UnitType),
                AllowedRole = config.UnitType == UnitType.Charger ? TeamPresetAutoFillRole.Vanguard : TeamPresetAutoFillRole.Any
            });
        }

        /// <summary>
        /// Writes each assigned iid and its unit config id into the snapshot, creating Slots and
        /// UnitIds if absent; an iid the player doesn't own stores config id 0. FillUnitIds then
        /// runs over the whole snapshot.
        /// </summary>
        private static void ApplyAssignments(Player player, TeamPresetSnapshot snapshot, Dictionary<int, long> assignments)
        {
            snapshot.Slots ??= new DData();
            snapshot.UnitIds ??= new DData();
            foreach (var assignment in assignments)
            {
                var key = UnitSlotConfig.KEY(assignment.Key);
                snapshot.Slots.SetLong(key, assignment.Value);
                snapshot.UnitIds.SetInt(key, player.GetUnit(assignment.Value)?.UnitId ?? 0);
            }
            TeamPresetSnapshotService.FillUnitIds(player.Role, snapshot);
        }

        /// <summary>
        /// Preset overload: the limits come from the team-count config with every limit applied;
        /// without that config, the peripheral layout is left as it is.
        /// </summary>
        private static void ApplyPeripheralAssignments(Player player, List<DData> snapshots, int teamIndex, int teamCount)
        {
            var config = TeamPresetConfigCategory.Instance.GetConfig(teamCount);
            if (config == null)
            {
                return;
            }
            ApplyPeripheralAssignments(player, snapshots, teamIndex,
                GetShapeSkillLimit(player, config.CastleSkill, true),
                GetCollectionSkillLimit(player, config.CollectSkill, true),
                GetEngramSkillLimit(player, config.EngramSkill, true));
        }

        /// <summary>
        /// Shape skill places equal the unlocked count when the system is open, else 0; when
        /// limited, they are further capped by the configured value floored at 0. E.g. 3 unlocked
        /// and configured 5 gives 3; configured -1 gives 0; a locked system gives 0 whatever is
        /// configured.
        /// </summary>
        private static int GetShapeSkillLimit(Player player, int configuredLimit, bool limited)
        {
            var unlockedLimit = player != null && player.IsUnlock(ShapeSystemId)
                ? player.GetShapeUnlockSlot()
                : 0;
            if (!limited)
            {
                return unlockedLimit;
            }
            return Math.Min(unlockedLimit, Math.Max(0, configuredLimit));
        }

        /// <summary>
        /// Same rule as GetShapeSkillLimit, using the collection system and its unlocked slot
        /// count.
        /// </summary>
        private static int GetCollectionSkillLimit(Player player, int configuredLimit, bool limited)
        {
            var unlockedLimit = player != null && player.IsUnlock(CollectionSystemId)
                ? player.GetCollectUnlockSlot()
                : 0;
            if (!limited)
            {
                return unlockedLimit;
            }
            return Math.Min(unlockedLimit, Math.Max(0, configuredLimit));
        }

        /// <summary>
        /// Same rule, with the fixed EngramForgeSlotMax in place of an unlocked count.
        /// </summary>
        private static int GetEngramSkillLimit(Player player, int configuredLimit, bool limited)
        {
            var maxLimit = player != null && player.IsUnlock(EngramForgeSystemId)
                ? EngramForgeSlotMax
                : 0;
            if (!limited)
            {
                return maxLimit;
            }
            return Math.Min(maxLimit, Math.Max(0, configuredLimit));
        }

        /// <summary>
        /// Fills the target snapshot's shape, shape skills, collection skills and engram layout.
        /// Preferences come first from the live castle team's current setup, then from ranked owned
        /// items, and anything used by another snapshot is skipped. Without a castle team nothing
        /// changes. An existing shape is kept, while skills and engrams keep their in-range entries
        /// and fill only the empty places.
        /// </summary>
        private static void ApplyPeripheralAssignments(Player player, List<DData> snapshots, int teamIndex,
            int shapeSkillLimit, int collectionSkillLimit, int engramSkillLimit)
        {
            var realTeam = player?.Role?.GetTeam(TeamType.Castle);
            if (realTeam == null)
            {
                return;
            }
            var original = TeamPresetSnapshotService.Capture(player.Role, realTeam, TeamType.Castle);
            var target = new TeamPresetSnapshot(snapshots[teamIndex]);
            var occupiedShapes = new HashSet<int>();
            var occupiedShapeSkills = new HashSet<int>();
            var occupiedCollectionSkills = new HashSet<int>();
            var occupiedEngrams = new HashSet<long>();
            var occupiedEngramClasses = new HashSet<int>();
            // Other teams' references are collected once; the skill and engram fillers copy these
            // sets, so the picks made in one layout don't leak into another.
            CollectPeripheralReferences(snapshots, teamIndex, occupiedShapes, occupiedShapeSkills,
                occupiedCollectionSkills, occupiedEngrams, occupiedEngramClasses, player);

            var shapeCandidates = BuildShapeCandidates(player, original.Shape);
            // A shape is chosen only when the target has none; the result is 0 if every candidate
            // is taken.
            if (target.Shape <= 0)
            {
                target.Shape = SelectShape(shapeCandidates, occupiedShapes);
            }
            var shapeSkillCandidates = BuildShapeSkillCandidates(player, original.ShapeSkills);
            var collectionSkillCandidates = BuildCollectionSkillCandidates(player, original.CollectionSkills);
            target.ShapeSkills = FillSkillLayout(target.ShapeSkills, shapeSkillCandidates,
                shapeSkillLimit, occupiedShapeSkills);
            target.CollectionSkills = FillSkillLayout(target.CollectionSkills, collectionSkillCandidates,
                collectionSkillLimit, occupiedCollectionSkills);
            target.EngramForgeSkillLayout = FillEngramLayout(player, target.EngramForgeSkillLayout,
                original.EngramForgeSkillLayout, engramSkillLimit, occupiedEngrams, occupiedEngramClasses);
        }

        /// <summary>
        /// Puts the castle team's current shape first if the player still owns it. Then come owned
        /// shapes that have a config, by star, quality and sort descending, with ties broken by
        /// class id ascending. AddUnique drops the repeat of the preferred shape.
        /// </summary>
        private static List<int> BuildShapeCandidates(Player player, int preferredShape)
        {
            var candidates = new List<int>();
            if (preferredShape > 0 && player?.Role?.ShapeContainer?.Get(preferredShape) != null)
            {
                candidates.Add(preferredShape);
            }
            var shapes = new List<ShapeEns>();
            if (player?.Role?.ShapeContainer == null)
            {
                return candidates;
            }
            foreach (var shape in player.Role.ShapeContainer.Values)
            {
                if (shape != null && ShapesConfigCategory.Instance.Get(shape.ClassId) != null)
                {
                    shapes.Add(shape);
                }
            }
            shapes.Sort((left, right) =>
            {
                var compare = right.Star.CompareTo(left.Star);
                if (compare != 0) return compare;
                var leftConfig = ShapesConfigCategory.Instance.Get(left.ClassId);
                var rightConfig = ShapesConfigCategory.Instance.Get(right.ClassId);
                compare = (rightConfig?.Quality ?? 0).CompareTo(leftConfig?.Quality ?? 0);
                if (compare != 0) return compare;
                compare = (rightConfig?.Sort ?? 0).CompareTo(leftConfig?.Sort ?? 0);
                return compare != 0 ? compare : left.ClassId.CompareTo(right.ClassId);
            });
            for (var i = 0; i < shapes.Count; i++)
            {
                AddUnique(candidates, shapes[i].ClassId);
            }
            return candidates;
        }

        /// <summary>
        /// Returns the first positive candidate not used by another team, else 0; because the
        /// castle shape is listed first, the target copies it when it is free.
        /// </summary>
        private static int SelectShape(List<int> candidates, HashSet<int> occupied)
        {
            if (candidates == null)
            {
                return 0;
            }
            for (var i = 0; i < candidates.Count; i++)
            {
                if (candidates[i] > 0 && !occupied.Contains(candidates[i]))
                {
                    return candidates[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Castle team shape skills that are still learned come first, in their order. Then comes
        /// the skill of each shape config whose skill is learned, by skill level and config sort
        /// descending, ties by skill id; duplicates across configs are dropped.
        /// </summary>
        private static List<int> BuildShapeSkillCandidates(Player player, List<int> preferred)
        {
            var candidates = new List<int>();
            AddAvailableSkills(preferred, candidates, skillId => player.GetShapeSkillLevel(skillId) > 0);
            var learned = new List<ShapesConfig>();
            foreach (var config in ShapesConfigCategory.Instance.Values)
            {
                if (config?.Skill > 0 && player.GetShapeSkillLevel(config.Skill) > 0)
                {
                    learned.Add(config);
                }
            }
            learned.Sort((left, right) =>
            {
                var level = player.GetShapeSkillLevel(right.Skill).CompareTo(player.GetShapeSkillLevel(left.Skill));
                if (level != 0) return level;
                var sort = right.Sort.CompareTo(left.Sort);
                return sort != 0 ? sort : left.Skill.CompareTo(right.Skill);
            });
            for (var i = 0; i < learned.Count; i++)
            {
                AddUnique(candidates, learned[i].Skill);
            }
            return candidates;
        }

        /// <summary>
        /// Castle team collection skills that are still learned come first. Then come the skills of
        /// groups with a positive star and a learned skill, deduplicated, by level descending and
        /// id ascending.
        /// </summary>
        private static List<int> BuildCollectionSkillCandidates(Player player, List<int> preferred)
        {
            var candidates = new List<int>();
            AddAvailableSkills(preferred, candidates, skillId => player.GetCollectionSkillLevel(skillId) > 0);
            var learned = new List<int>();
            foreach (var group in CollectionGroupConfigCategory.Instance.Values)
            {
                if (group?.Skill > 0
                    && player.GetCollectionGroupStar(group.Id) > 0
                    && player.GetCollectionSkillLevel(group.Skill) > 0)
                {
                    AddUnique(learned, group.Skill);
                }
            }
            learned.Sort((left, right) =>
            {
                var compare = player.GetCollectionSkillLevel(right).CompareTo(player.GetCollectionSkillLevel(left));
                return compare != 0 ? compare : left.CompareTo(right);
            });
            for (var i = 0; i < learned.Count; i++)
            {
                AddUnique(candidates, learned[i]);
            }
            return candidates;
        }

        /// <summary>
        /// Copies positive source values that pass isAvailable into target, in order and without
        /// duplicates; any null argument makes it a no-op.
        /// </summary>
        private static void AddAvailableSkills(List<int> source, List<int> target, Func<int, bool> isAvailable)
        {
            if (source == null || target == null || isAvailable == null)
            {
                return;
            }
            for (var i = 0; i < source.Count; i++)
            {
                if (source[i] > 0 && isAvailable(source[i]))
                {
                    AddUnique(target, source[i]);
                }
            }
        }

        /// <summary>
        /// Ignores 0 and negative values, which mark empty places throughout the layouts.
        /// </summary>
        private static void AddUnique(List<int> target, int value)
        {
            if (target != null && value > 0 && !target.Contains(value))
            {
                target.Add(value);
            }
        }

        /// <summary>
        /// Collects shapes (except DefaultShape), skills, engram iids and engram class ids from
        /// every snapshot but the target. An engram whose item the player no longer has counts by
        /// iid only.
        /// </summary>
        private static void CollectPeripheralReferences(List<DData> snapshots, int targetIndex,
            HashSet<int> shapes, HashSet<int> shapeSkills, HashSet<int> collectionSkills,
            HashSet<long> engrams, HashSet<int> engramClassIds, Player player)
        {
            for (var i = 0; i < snapshots.Count; i++)
            {
                if (i == targetIndex)
                {
                    continue;
                }
                var snapshot = new TeamPresetSnapshot(snapshots[i]);
                if (snapshot.Shape > 0 && snapshot.Shape != DefaultShape)
                {
                    shapes.Add(snapshot.Shape);
                }
                AddPositive(snapshot.ShapeSkills, shapeSkills);
                AddPositive(snapshot.CollectionSkills, collectionSkills);
                var layout = snapshot.EngramForgeSkillLayout;
                if (layout != null)
                {
                    for (var j = 0; j < layout.Count; j++)
                    {
                        var iid = TeamPresetSnapshot.GetEngramForgeSkillIid(layout[j]);
                        if (iid > 0)
                        {
                            engrams.Add(iid);
                            var item = player?.Role?.EngramForgeItems?.Get(iid);
                            if (item != null)
                            {
                                engramClassIds.Add(item.ClassId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of current, resized so that indices below limit are the usable places;
        /// entries at limit or beyond are zeroed but kept. Existing entries stay where they are.
        /// Pass one fills an empty index i with candidates[i] when that value is free, keeping
        /// candidates at their own positions; pass two puts each still-unused candidate into the
        /// first empty index.
        /// </summary>
        private static List<int> FillSkillLayout(List<int> current, List<int> candidates, int limit,
            HashSet<int> occupied)
        {
            var result = current == null ? new List<int>() : new List<int>(current);
            limit = Math.Max(0, limit);
            for (var i = limit; i < result.Count; i++)
            {
                result[i] = 0;
            }
            while (result.Count < limit)
            {
                result.Add(0);
            }
            var localOccupied = new HashSet<int>(occupied);
            AddPositive(result, localOccupied);
            // E.g. current [0,9], limit 3, candidates [9,4,7] and nothing occupied: padding gives
            // [0,9,0]. Pass one skips index 0 because 9 is in use and sets index 2 to 7; pass two
            // puts 4 at index 0, giving [4,9,7].
            for (var i = 0; i < limit; i++)
            {
                if (result[i] <= 0 && candidates != null && i < candidates.Count)
                {
                    var value = candidates[i];
                    if (value > 0 && localOccupied.Add(value))
                    {
                        result[i] = value;
                    }
                }
            }
            if (candidates == null)
            {
                return result;
            }
            for (var i = 0; i < candidates.Count; i++)
            {
                var value = candidates[i];
                if (value <= 0 || localOccupied.Contains(value))
                {
                    continue;
                }
                // FindIndex searches only the first limit entries; -1 means no place is left,
                // which ends the loop.
                var emptyIndex = result.FindIndex(0, Math.Min(limit, result.Count), item => item <= 0);
                if (emptyIndex < 0 || emptyIndex >= limit)
                {
                    break;
                }
                result[emptyIndex] = value;
                localOccupied.Add(value);
            }
            return result;
        }

        /// <summary>
        /// Keeps the current entries whose slot is in 1..limit and unlocked. It then fills each
        /// unlocked main slot that has no entry, and afterwards the child place of each main slot
        /// whose item allows a child. Each place first tries the castle team's entry for the same
        /// slot and kind, then the best ranked item. Items and item classes already used, by other
        /// teams or earlier in this layout, are never picked again.
        /// </summary>
        private static List<DData> FillEngramLayout(Player player, List<DData> current,
            List<DData> preferred, int limit, HashSet<long> occupied, HashSet<int> occupiedClassIds)
        {
            var result = new List<DData>();
            var localOccupied = new HashSet<long>(occupied);
            var localClassIds = occupiedClassIds == null
                ? new HashSet<int>()
                : new HashSet<int>(occupiedClassIds);
            if (current != null)
            {
                for (var i = 0; i < current.Count; i++)
                {
                    var copy = TeamPresetSnapshotService.CloneData(current[i]);
                    var slot = TeamPresetSnapshot.GetEngramForgeSkillSlot(copy);
                    // Slot numbers start at 1; with limit 0 nothing is kept.
                    if (slot < 1 || slot > limit)
                    {
                        continue;
                    }
                    if (!EngramForgeEquipHelper.IsSlotUnlocked(player?.Role?.EngramForgeInfo, slot))
                    {
                        continue;
                    }
                    result.Add(copy);
                    var iid = TeamPresetSnapshot.GetEngramForgeSkillIid(copy);
                    var item = iid <= 0 ? null : player?.Role?.EngramForgeItems?.Get(iid);
                    if (iid > 0)
                    {
                        localOccupied.Add(iid);
                    }
                    if (item != null)
                    {
                        localClassIds.Add(item.ClassId);
                    }
                }
            }
            // With no items, or a limit of 0 or less, only the kept entries are returned.
            if (player?.Role?.EngramForgeItems == null || limit <= 0)
            {
                return result;
            }
            var candidates = BuildEngramCandidates(player);
            for (var slot = 1; slot <= limit; slot++)
            {
                if (!EngramForgeEquipHelper.IsSlotUnlocked(player.EngramForgeInfo, slot))
                {
                    continue;
                }
                if (FindEngramIid(result, slot, false) > 0)
                {
                    continue;
                }
                var iid = SelectPreferredEngramCandidate(player, preferred, slot, false, localOccupied, localClassIds);
                if (iid <= 0)
                {
                    iid = SelectEngramCandidate(player, candidates, localOccupied, localClassIds);
                }
                if (iid > 0)
                {
                    result.Add(TeamPresetSnapshot.CreateEngramForgeSkill(iid, slot, false));
                }
            }
            // Child places are filled after all main slots, so a main slot filled in the loop
            // above can also get a child.
            for (var slot = 1; slot <= limit; slot++)
            {
                if (!EngramForgeEquipHelper.IsSlotUnlocked(player.EngramForgeInfo, slot)
                    || FindEngramIid(result, slot, false) <= 0)
                {
                    continue;
                }
                var parentIid = FindEngramIid(result, slot, false);
                var parent = parentIid > 0 ? player.Role.EngramForgeItems.Get(parentIid) : null;
                var config = parent == null ? null : EngramForgeItemConfigCategory.Instance.Get(parent.ClassId);
                // A child is added only under a main item whose config allows one, and only when
                // that slot has no child yet.
                if (parent == null || !config.CanEquipEngramForgeChild() || HasEngramSlot(result, slot, true))
                {
                    continue;
                }
                var iid = SelectPreferredEngramCandidate(player, preferred, slot, true, localOccupied, localClassIds);
                if (iid <= 0)
                {
                    iid = SelectEngramCandidate(player, candidates, localOccupied, localClassIds);
                }
                if (iid > 0)
                {
                    result.Add(TeamPresetSnapshot.CreateEngramForgeSkill(iid, slot, true));
                }
            }
            return result;
        }

        /// <summary>
        /// Lists owned engram items whose config has a positive skill, ordered by quality
        /// descending, then star plus awake descending, then class id and iid ascending.
        /// </summary>
        private static List<long> BuildEngramCandidates(Player player)
        {
            var result = new List<long>();
            var items = new List<EngramForgeItemEns>();
            foreach (var item in player.Role.EngramForgeItems.Values)
            {
                var config = item == null ? null : EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
                if (config?.Skill > 0)
                {
                    items.Add(item);
                }
            }
            items.Sort((left, right) =>
            {
                var leftConfig = EngramForgeItemConfigCategory.Instance.Get(left.ClassId);
                var rightConfig = EngramForgeItemConfigCategory.Instance.Get(right.ClassId);
                var compare = (rightConfig?.Quality ?? 0).CompareTo(leftConfig?.Quality ?? 0);
                if (compare != 0) return compare;
                compare = (right.Star + right.Awake).CompareTo(left.Star + left.Awake);
                if (compare != 0) return compare;
                compare = left.ClassId.CompareTo(right.ClassId);
                return compare != 0 ? compare : left.IID.CompareTo(right.IID);
            });
            for (var i = 0; i < items.Count; i++)
            {
                if (!result.Contains(items[i].IID))
                {
                    result.Add(items[i].IID);
                }
            }
            return result;
        }

        /// <summary>
        /// Looks only at the first preferred entry matching the slot and main/child kind. If that
        /// item can't be reserved it returns 0 without trying later matches, and the caller falls
        /// back to the ranked list.
        /// </summary>
        private static long SelectPreferredEngramCandidate(Player player, List<DData> preferred, int slot, bool child,
            HashSet<long> used, HashSet<int> usedClassIds)
        {
            if (preferred == null)
            {
                return 0;
            }
            for (var i = 0; i < preferred.Count; i++)
            {
                var data = preferred[i];
                if (TeamPresetSnapshot.GetEngramForgeSkillSlot(data) != slot
                    || TeamPresetSnapshot.IsEngramForgeChildSkill(data) != child)
                {
                    continue;
                }
                var iid = TeamPresetSnapshot.GetEngramForgeSkillIid(data);
                return ReserveEngramCandidate(player, iid, used, usedClassIds) ? iid : 0;
            }
            return 0;
        }

        private static long SelectEngramCandidate(Player player, List<long> candidates, HashSet<long> used,
            HashSet<int> usedClassIds)
        {
            for (var i = 0; i < candidates.Count; i++)
            {
                var iid = candidates[i];
                if (ReserveEngramCandidate(player, iid, used, usedClassIds))
                {
                    return iid;
                }
            }
            return 0;
        }

        /// <summary>
        /// Checks and claims in one step. On success the iid and its class are added to the sets,
        /// so later calls in the same layout reject both that item and any other item of the same
        /// class.
        /// </summary>
        private static bool ReserveEngramCandidate(Player player, long iid, HashSet<long> used,
            HashSet<int> usedClassIds)
        {
            var item = iid > 0 ? player?.Role?.EngramForgeItems?.Get(iid) : null;
            var config = item == null ? null : EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
            if (item == null || config?.Skill <= 0 || used.Contains(iid) || usedClassIds.Contains(item.ClassId))
            {
                return false;
            }
            used.Add(iid);
            usedClassIds.Add(item.ClassId);
            return true;
        }

        /// <summary>
        /// Returns the first matching entry's iid, or 0 if there is none.
        /// </summary>
        private static long FindEngramIid(List<DData> layout, int slot, bool child)
        {
            for (var i = 0; i < layout.Count; i++)
            {
                var data = layout[i];
                if (TeamPresetSnapshot.GetEngramForgeSkillSlot(data) == slot
                    && TeamPresetSnapshot.IsEngramForgeChildSkill(data) == child)
                {
                    return TeamPresetSnapshot.GetEngramForgeSkillIid(data);
                }
            }
            return 0;
        }

        private static bool HasEngramSlot(List<DData> layout, int slot, bool child)
        {
            for (var i = 0; i < layout.Count; i++)
            {
                if (TeamPresetSnapshot.GetEngramForgeSkillSlot(layout[i]) == slot
                    && TeamPresetSnapshot.IsEngramForgeChildSkill(layout[i]) == child)
                {
                    return true;
                }
            }
            return false;
        }

        private static void AddPositive(List<int> source, HashSet<int> target)
        {
            if (source == null)
            {
                return;
            }
            for (var i = 0; i < source.Count; i++)
            {
                if (source[i] > 0)
                {
                    target.Add(source[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the team in an empty sandbox TeamEns with the same team index. Units the fill
        /// kept are added first. Then each newly assigned slot is checked in ascending order with
        /// TeamUnitUpRuleService against the sandbox and added once it passes. Each new unit is
        /// therefore judged against the kept units and earlier new ones, not the real team's
        /// current contents. Returns the first failure's mapped code with its slot and iid, or None
        /// with both outs reset to 0.
        /// </summary>
        private static TeamPresetConflictCode ValidateGameplayAssignments(Player player, TeamEns team,
            TeamPresetSnapshot target, Dictionary<int, long> assignments, out int conflictSlot, out long conflictIid)
        {
            conflictSlot = 0;
            conflictIid = 0;
            var sandbox = new TeamEns(player.Role.Teams, team.Index, new DData(DataKey.l, new DData()));
            TeamEnsExtension.RefreshSlots(sandbox);
            // The context routes slot lookups to GetGameplaySandboxSlotMulti, which searches the
            // team it is given before any shared teams.
            var context = new TeamUnitUpRuleContext
            {
                GetSlotMulti = (current, iid, unitId, includeShare) =>
                    GetGameplaySandboxSlotMulti(player, current, iid, unitId, includeShare)
            };

            var newlyAssignedSlots = new List<int>();
            // target.Slots was created by ApplyAssignments if absent, so it isn't null here.
            foreach (var key in target.Slots.Keys)
            {
                var slot = UnitSlotConfig.KEY(key);
                var iid = target.Slots.QueryLong(key);
                if (iid <= 0)
                {
                    continue;
                }
                if (assignments != null && assignments.ContainsKey(slot))
                {
                    newlyAssignedSlots.Add(slot);
                    continue;
                }
                var unit = player.GetUnit(iid);
                if (unit != null)
                {
                    AddGameplaySandboxUnit(sandbox, slot, unit);
                }
            }

            newlyAssignedSlots.Sort();
            for (var i = 0; i < newlyAssignedSlots.Count; i++)
            {
                conflictSlot = newlyAssignedSlots[i];
                conflictIid = target.Slots.QueryLong(UnitSlotConfig.KEY(conflictSlot));
                var unit = player.GetUnit(conflictIid);
                var result = TeamUnitUpRuleService.Validate(player, team, sandbox, unit, conflictSlot, context);
                if (!result.Success)
                {
                    return GetGameplayRuleConflictCode(result.Error);
                }
                AddGameplaySandboxUnit(sandbox, conflictSlot, unit);
            }

            conflictSlot = 0;
            conflictIid = 0;
            return TeamPresetConflictCode.None;
        }

        /// <summary>
        /// Finds a unit in the given team by iid, or by unit config id when iid is 0 or less, and
        /// returns its slot with that team's number. When it is not found and includeShare is set,
        /// the other teams in the team config's MulitList are searched, but only when IsMulti is
        /// true. Those teams are read as they are, without further sharing; (0, 0) means not found.
        /// </summary>
        private static (int slot, int teamNo) GetGameplaySandboxSlotMulti(Player player, TeamEns sandbox,
            long iid, int unitId, bool includeShare)
        {
            var slot = iid > 0 ? sandbox.GetSlot(iid) : sandbox.GetSlotByUnitId(unitId);
            if (slot != 0)
            {
                return (slot, sandbox.No);
            }
            if (!includeShare)
            {
                return (0, 0);
            }

            var config = RoleTeamConfigCategory.Instance.GetConfig(sandbox.No);
            if (config?.IsMulti != true)
            {
                return (0, 0);
            }
            foreach (var mulitConfig in config.MulitList)
            {
                if (mulitConfig.Id == sandbox.No)
                {
                    continue;
                }
                var otherTeam = player.Role.Teams.Get(mulitConfig.Id);
                var result = otherTeam == null ? (0, 0) : otherTeam.GetSlotMulti(iid, unitId, false);
                if (result.Item1 != 0)
                {
                    return result;
                }
            }
            return (0, 0);
        }

        /// <summary>
        /// Keeps the sandbox's Slots, IID2Slot and ID2Unit views in step, since slot lookups by iid
        /// and by unit id read the maps.
        /// </summary>
        private static void AddGameplaySandboxUnit(TeamEns sandbox, int slot, UnitEns unit)
        {
            sandbox.Slots.SetLong(UnitSlotConfig.KEY(slot), unit.IID);
            sandbox.IID2Slot[unit.IID] = slot;
            sandbox.ID2Unit[unit.UnitId] = unit.IID;
        }

        /// <summary>
        /// Maps rule-service error codes to conflict codes; any error not listed becomes
        /// TeamSlotRule.
        /// </summary>
        private static TeamPresetConflictCode GetGameplayRuleConflictCode(string error)
        {
            if (error == Constant.ErrorCode.Unit_NoFound)
            {
                return TeamPresetConflictCode.UnitUnavailable;
            }
            if (error == Constant.ErrorCode.Unit_Slot_Lock)
            {
                return TeamPresetConflictCode.SlotLocked;
            }
            if (error == Constant.ErrorCode.Data_Error)
            {
                return TeamPresetConflictCode.ValidationUnavailable;
            }
            if (error == Constant.ErrorCode.VoidClash_UnitEx)
            {
                return TeamPresetConflictCode.VoidClash;
            }
            return TeamPresetConflictCode.TeamSlotRule;
        }

        /// <summary>
        /// Charger type or Vanguard job gives Vanguard, Summoner gives Support, and everything else
        /// Output; charger target slots ask for Vanguard.
        /// </summary>
        private static TeamPresetAutoFillRole GetRole(UnitConfig config)
        {
            if (config.UnitType == UnitType.Charger || config.UnitJob == UnitJob.Vanguard)
            {
                return TeamPresetAutoFillRole.Vanguard;
            }
            if (config.UnitJob == UnitJob.Summoner)
            {
                return TeamPresetAutoFillRole.Support;
            }
            return TeamPresetAutoFillRole.Output;
        }

        /// <summary>
        /// A hero's sort level is the higher of its own level and the resonance level clamped for
        /// this unit. The resonance level counts only if the unit takes part in resonance:
        /// UnitInResonance decides once max resonance is unlocked, CheckUnit before that. E.g.
        /// level 80 with a clamped resonance level of 150 sorts as 150.
        /// </summary>
        private static int GetEffectiveSortLevel(Player player, UnitEns unit)
        {
            var level = unit.Level;
            var info = player?.ResonanceInfo;
            if (info == null)
            {
                return level;
            }
            var enabled = player.IsUnlockResonanceMax()
                ? info.UnitInResonance(unit.IID)
                : info.CheckUnit(unit.IID);
            if (!enabled)
            {
                return level;
            }
            var effectLevel = unit.ClampInheritedLevel(info.GetEffectiveUnitLevel());
            return Math.Max(level, effectLevel);
        }

        /// <summary>
        /// Every type not listed here, including guard, maps to Guard.
        /// </summary>
        private static TeamPresetAutoFillUnitKind GetUnitKind(UnitType type)
        {
            switch (type)
            {
                case UnitType.Charger:
                    return TeamPresetAutoFillUnitKind.Charger;
                case UnitType.Army:
                    return TeamPresetAutoFillUnitKind.Army;
                case UnitType.Turret:
                    return TeamPresetAutoFillUnitKind.Turret;
                case UnitType.Armor:
                    return TeamPresetAutoFillUnitKind.Armor;
                default:
                    return TeamPresetAutoFillUnitKind.Guard;
            }
        }

        /// <summary>
        /// Only heroes and army, turret and armor units take part; all other units are ignored as
        /// candidates, existing units or occupied units.
        /// </summary>
        private static bool IsAutoFillUnit(UnitType type)
        {
            return type.IsHero() || type == UnitType.Army || type == UnitType.Turret || type == UnitType.Armor;
        }

        /// <summary>
        /// SpiritRealm gives 3, Demigod or Darkin 2, any other race 1; used as ForcePriority for
        /// hero candidates.
        /// </summary>
        private static int GetForcePriority(UnitRace race)
        {
            if (race == UnitRace.SpiritRealm)
            {
                return 3;
            }
            if (race == UnitRace.Demigod || race == UnitRace.Darkin)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Builds the reply on top of the non-blocking conflict response. It adds the assignments
        /// keyed by slot number as text, an optional clone of the filled snapshot, and v only when
        /// version is positive.
        /// </summary>
        private static DData Response(TeamPresetAutoFillResult result, int version, DData snapshot = null)
        {
            var data = TeamPresetServerService.ConflictResponse(result.Conflicts, false);
            var assignments = new DData();
            foreach (var assignment in result.Assignments)
            {
                assignments.SetLong(assignment.Key.ToString(), assignment.Value);
            }
            data.SetData(DataKey.assignments, assignments);
            if (snapshot != null)
            {
                data.SetData(DataKey.snapshot, TeamPresetSnapshotService.CloneData(snapshot));
            }
            if (version > 0)
            {
                data.SetInt(DataKey.v, version);
            }
            return data;
        }
    }
}
