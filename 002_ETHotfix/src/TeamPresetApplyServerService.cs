/*
 * Runs a two-step flow that copies a saved team preset onto a player's live teams. Check resolves
 * the target teams and builds a cleaned candidate formation for each through BuildCandidates. It
 * collects block and warning conflicts, then parks the preset id and version, the team config ids
 * and the exact conflict list under a one-time token in a process-wide dictionary. Apply takes
 * that token and rebuilds the candidates from current state. It commits only if nothing relevant
 * has changed since Check. Commit unseats changed slots on every team before seating any new unit,
 * and rolls all teams and skill layouts back if a step throws.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Preset recommend/apply service. Apply only accepts ApplyToken issued by Check in the same process.
    /// </summary>
    public static class TeamPresetApplyServerService
    {
        /// <summary>
        /// Pending entries live this many units of DateMgr.Game.Now after Check; ExpiresAt is
        /// compared with a strict less-than, so an entry made at time 1000 expires at 1030 and is
        /// still accepted at 1030 but not at 1031.
        /// </summary>
        private const int ConfirmLifetimeSeconds = 30;
        /// <summary>
        /// Guards every read and write of Pending, which is shared by all players in the process.
        /// </summary>
        private static readonly object PendingLock = new object();
        /// <summary>
        /// Keyed by the token returned from Check; entries leave only through TakePending or the
        /// expiry sweep in RemoveExpiredLocked.
        /// </summary>
        private static readonly Dictionary<string, PendingApply> Pending = new Dictionary<string, PendingApply>();

        /// <summary>
        /// Everything Apply needs to redo Check and detect drift: owner, preset identity and
        /// version, the inputs used to resolve teams, and what Check produced for them.
        /// </summary>
        private sealed class PendingApply
        {
            public string PlayerGuid;
            public long PresetId;
            public int PresetVersion;
            public int TeamNo;
            public int ThemeId;
            public int ExpiresAt;
            /// <summary>
            /// Config ids in the order Check resolved them; SameConfigIds compares them position by
            /// position.
            /// </summary>
            public List<int> ConfigIds;
            /// <summary>
            /// One string per conflict item, built by GetConflictKeys after result.Sort(), so order
            /// is part of the match.
            /// </summary>
            public List<string> ConflictKeys;
        }

        /// <summary>
        /// One target team paired with its config and the snapshot that would be written into it;
        /// index i in the candidate list matches preset team i unless a team was blocked as locked.
        /// </summary>
        private sealed class ApplyCandidate
        {
            public TeamEns Team;
            public RoleTeamConfig Config;
            public TeamPresetSnapshot Snapshot;
        }

        /// <summary>
        /// Validates the preset against the player and the requested teams and issues a confirm
        /// token; no team state is changed here.
        /// </summary>
        public static DData Check(Player player, DData args)
        {
            TeamPresetEns preset = TeamPresetServerService.GetPreset(player, args.QueryLong("id", 0L));
            if (preset == null) return ResponseUtil.CommonError("TeamPreset_NotFound");
            string versionError = TeamPresetServerService.ValidateVersion(preset, args.QueryInt("v", 0));
            if (versionError != null) return ResponseUtil.CommonError(versionError);
            string teamCountError = TeamPresetServerService.ValidateUnlocked(player, preset.TeamCount);
            if (teamCountError != null) return ResponseUtil.CommonError(teamCountError);
            if (preset.IsDraft) return ResponseUtil.CommonError("Data_Error");

            // The resolved list must have exactly one config per preset team, so team i of the
            // preset maps onto configs[i].
            List<RoleTeamConfig> configs = TeamPresetServerService.ResolveTeamConfigs(player, args);
            if (configs == null || configs.Count != preset.TeamCount)
                return ResponseUtil.CommonError("TeamPreset_InvalidTeamCount");

            List<ApplyCandidate> candidates;
            TeamPresetConflictResult result = BuildCandidates(player, preset, configs, out candidates);
            // With any block, the response carries no token, so nothing is stored and Apply cannot
            // proceed.
            if (result.HasBlock) return TeamPresetServerService.ConflictResponse(result, false);
            if (HasEmptyFormationGuardTeam(player, candidates))
                return ResponseUtil.CommonError("TeamPreset_Empty");

            // Format "N" gives 32 hex digits with no hyphens; the token is unguessable but carries
            // no meaning of its own.
            string token = Guid.NewGuid().ToString("N");
            PendingApply pending = new PendingApply
            {
                PlayerGuid = player.Guid,
                PresetId = preset.PresetId,
                PresetVersion = preset.Version,
                TeamNo = args.QueryInt("teamNo"),
                ThemeId = args.QueryInt("themeId"),
                ExpiresAt = DateMgr.Game.Now + ConfirmLifetimeSeconds,
                ConfigIds = GetConfigIds(configs),
                ConflictKeys = GetConflictKeys(result),
            };
            lock (PendingLock)
            {
                // Expired entries are swept on every insert, so the dictionary does not grow with
                // abandoned confirmations.
                RemoveExpiredLocked(DateMgr.Game.Now);
                Pending[token] = pending;
            }

            // The token goes back with the conflict list; the client presents it to Apply after
            // showing any warnings.
            return TeamPresetServerService.ConflictResponse(result, result.HasWarning, token);
        }

        /// <summary>
        /// Confirms a token from Check and commits only if the preset, the resolved teams and the
        /// full conflict list are unchanged.
        /// </summary>
        public static DData Apply(Player player, DData args)
        {
            string token = args.QueryString("token", null)?.Trim();
            // TakePending removes the entry before ownership and expiry are checked, so every
            // token works at most once, even when this call is rejected.
            PendingApply pending = TakePending(token);
            if (pending == null || pending.PlayerGuid != player.Guid || pending.ExpiresAt < DateMgr.Game.Now)
                return ResponseUtil.CommonError("TeamPreset_ConfirmExpired");

            TeamPresetEns preset = TeamPresetServerService.GetPreset(player, pending.PresetId);
            if (preset == null) return ResponseUtil.CommonError("TeamPreset_NotFound");
            // Any edit to the preset after Check bumps its version past the stored one and forces
            // a new Check.
            if (preset.Version != pending.PresetVersion) return ResponseUtil.CommonError("TeamPreset_VersionExpired");

            // Only the stored values are used here, so a client cannot change the target teams
            // between Check and Apply.
            DData checkArgs = new DData("teamNo", pending.TeamNo, "themeId", pending.ThemeId);
            List<RoleTeamConfig> configs = TeamPresetServerService.ResolveTeamConfigs(player, checkArgs);
            // SameConfigIds runs first and returns false on null, which keeps configs.Count from
            // being read on a null list.
            if (!SameConfigIds(configs, pending.ConfigIds) || configs.Count != preset.TeamCount)
                return ResponseUtil.CommonError("TeamPreset_ConfirmExpired");

            List<ApplyCandidate> candidates;
            TeamPresetConflictResult result = BuildCandidates(player, preset, configs, out candidates);
            if (result.HasBlock) return TeamPresetServerService.ConflictResponse(result, false);
            if (HasEmptyFormationGuardTeam(player, candidates))
                return ResponseUtil.CommonError("TeamPreset_Empty");
            // The player confirmed a specific set of warnings; if current state yields any
            // different conflict, even one that is only a warning, the apply is refused.
            if (!SameConflictKeys(result, pending.ConflictKeys))
                return ResponseUtil.CommonError("TeamPreset_ConfirmExpired");

            return Commit(player, preset, candidates, result);
        }

        /// <summary>
        /// Builds a candidate snapshot per target team and gathers all conflicts; the order of
        /// steps matters because each filter changes what later validators see.
        /// </summary>
        private static TeamPresetConflictResult BuildCandidates(
            Player player,
            TeamPresetEns preset,
            List<RoleTeamConfig> configs,
            out List<ApplyCandidate> candidates)
        {
            // ValidateSnapshots seeds the result with preset-level conflicts before the per-team
            // checks add theirs.
            List<DData> sourceSnapshots = TeamPresetServerService.NormalizeSnapshots(preset.Teams);
            TeamPresetConflictResult result = TeamPresetServerService.ValidateSnapshots(
                player, preset, sourceSnapshots);
            candidates = new List<ApplyCandidate>(configs.Count);
            // Shared across all teams, so the same hero UnitId placed in two different preset
            // teams raises ClassConflict on the second one.
            HashSet<int> heroClassIds = new HashSet<int>();

            for (int i = 0; i < configs.Count; i++)
            {
                RoleTeamConfig config = configs[i];
                TeamEns team = player.Role.Teams.Get(config.Id);
                // A missing or locked team gets a block and no candidate, so the candidate list
                // can be shorter than configs; callers stop on HasBlock before using it.
                if (team == null || team.Lock)
                {
                    AddBlock(result, TeamPresetConflictCode.TeamLocked,
                        preset.PresetId, i, config.TeamType, 0, 0L);
                    continue;
                }

                TeamPresetSnapshot source = new TeamPresetSnapshot(sourceSnapshots[i]);
                // Drops references the player no longer owns (units, shapes, skills with level
                // zero, engram items) so the later checks only judge what could actually be
                // equipped.
                TeamPresetSnapshot candidate = FilterUnavailableReferences(player, source);
                // The preset's castle is never applied; the target team's own castle is written
                // in, or the castle key is removed.
                PreserveTargetCastle(team, candidate);
                RemoveUnsupportedReinforcements(preset, config, candidate, i, result);
                TrimHeroesToTargetLimit(player, config, candidate);
                TrimLockedPeripheralSlots(player, config, candidate);
                // Trimming runs before validation, so slots cleared for count or unlock limits do
                // not also raise blocks; whatever still breaks a rule is reported here.
                ValidateTargetSlots(player, preset, config, candidate, i, heroClassIds, result);
                ValidateSkillLimits(player, preset, config, candidate, i, result);
                candidates.Add(new ApplyCandidate { Team = team, Config = config, Snapshot = candidate });
            }

            // Runs last because it needs every team's final candidate slots to replay them
            // together.
            ValidateWithTeamUnitUpRules(player, preset, candidates, result);
            // Sorting gives a stable order, which SameConflictKeys relies on when it compares
            // Check's keys with Apply's.
            result.Sort();
            return result;
        }

        /// <summary>
        /// Replays each candidate formation into empty sandbox teams through the normal unit-up
        /// rules, so rules that depend on other units see only the preset's result and not the live
        /// formation.
        /// </summary>
        private static void ValidateWithTeamUnitUpRules(
            Player player,
            TeamPresetEns preset,
            List<ApplyCandidate> candidates,
            TeamPresetConflictResult conflicts)
        {
            List<TeamEns> sandboxes = new List<TeamEns>(candidates.Count);
            for (int i = 0; i < candidates.Count; i++)
            {
                // Each sandbox copies the real team's Index but starts with an empty "l" block, so
                // it holds no units until AddSandboxUnit adds them.
                TeamEns sandbox = new TeamEns(
                    player.Role.Teams,
                    candidates[i].Team.Index,
                    new DData("l", new DData()),
                    false);
                sandbox.RefreshSlots(false, false);
                sandboxes.Add(sandbox);
            }

            // GetSlotMulti is routed to the sandboxes, so shared-team lookups during validation
            // see the formation being built.
            TeamUnitUpRuleContext context = new TeamUnitUpRuleContext
            {
                IsFinalFormationReplay = true,
                GetSlotMulti = (team, iid, unitId, includeShare) => GetSandboxSlotMulti(
                    player, sandboxes, team, iid, unitId, includeShare),
            };
            for (int i = 0; i < candidates.Count; i++)
            {
                ApplyCandidate candidate = candidates[i];
                TeamEns sandbox = sandboxes[i];
                List<int> sourceSlots = new List<int>();
                foreach (string key in candidate.Snapshot.Slots.Keys)
                {
                    int slot = UnitSlotConfig.KEY(key);
                    // Slot 10000 is the castle slot, which PreserveTargetCastle already forced to
                    // the target team's own castle, so it is not replayed.
                    if (slot == 10000) continue;
                    if (candidate.Snapshot.Slots.QueryLong(key) > 0L) sourceSlots.Add(slot);
                }
                // Units are replayed in ascending slot order; with slots 3 and 1, slot 1 is
                // validated and seated first, and slot 3 is judged against it.
                sourceSlots.Sort();

                for (int j = 0; j < sourceSlots.Count; j++)
                {
                    int slot = sourceSlots[j];
                    long iid = candidate.Snapshot.Slots.QueryLong(UnitSlotConfig.KEY(slot));
                    UnitEns unit = player.GetUnit(iid);
                    TeamUnitUpRuleResult checkResult = TeamUnitUpRuleService.Validate(
                        player, candidate.Team, sandbox, unit, slot, context);
                    if (!checkResult.Success)
                    {
                        AddBlock(conflicts, TeamPresetConflictCode.UnitUpRuleTargetConflict,
                            preset.PresetId, i, candidate.Config.TeamType, slot, iid);
                        // A unit that fails is not seated in the sandbox, so later units in the
                        // same team are validated without it.
                        continue;
                    }
                    AddSandboxUnit(sandbox, slot, unit);
                }
            }
        }

        /// <summary>
        /// Writes the three lookups a team keeps for a seated unit (slot to iid, iid to slot, unit
        /// id to iid), so later GetSlot and GetSlotByUnitId calls on the sandbox find it.
        /// </summary>
        private static void AddSandboxUnit(TeamEns sandbox, int slot, UnitEns unit)
        {
            string key = UnitSlotConfig.KEY(slot);
            sandbox.Slots.SetLong(key, unit.IID);
            sandbox.IID2Slot[unit.IID] = slot;
            sandbox.ID2Unit[unit.UnitId] = unit.IID;
        }

        /// <summary>
        /// Search the in-progress apply formation first, then fall back to
        /// the current server team only for treasure sharing.
        /// </summary>
        private static (int Slot, int TeamNo) GetSandboxSlotMulti(
            Player player,
            List<TeamEns> teams,
            TeamEns current,
            long iid,
            int unitId,
            bool includeShare)
        {
            // A positive iid looks up that exact unit instance; otherwise the search is by unit
            // type id. Slot 0 means not found.
            int slot = iid > 0L ? current.GetSlot(iid) : current.GetSlotByUnitId(unitId);
            if (slot != 0) return (slot, current.No);
            // Without includeShare, only the team passed in is searched.
            if (!includeShare) return (0, 0);

            RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(current.No);
            // Only team configs marked IsMulti share with other teams; everything else reports not
            // found here.
            if (config?.IsMulti != true) return (0, 0);
            foreach (RoleTeamConfig teamConfig in config.MulitList)
            {
                if (teamConfig.Id == current.No) continue;
                // A sandbox with the matching No takes priority, and the live team is used only
                // when no sandbox exists for that config id.
                TeamEns team = teams.Find(item => item.No == teamConfig.Id) ?? player.Role.Teams.Get(teamConfig.Id);
                if (team == null) continue;
                slot = iid > 0L ? team.GetSlot(iid) : team.GetSlotByUnitId(unitId);
                if (slot != 0) return (slot, team.No);
            }
            return (0, 0);
        }

        private static bool HasEmptyFormationGuardTeam(
            Player player,
            List<ApplyCandidate> candidates)
        {
            // Missing input counts as an empty formation, so callers reject it with
            // TeamPreset_Empty rather than going on.
            if (player == null || candidates == null || candidates.Count == 0) return true;
            List<DData> snapshots = new List<DData>(candidates.Count);
            for (int i = 0; i < candidates.Count; i++)
                snapshots.Add(candidates[i].Snapshot.Data);
            return TeamPresetSnapshotService.HasEmptyFormationGuardTeam(player.Role, snapshots);
        }

        private static TeamPresetSnapshot FilterUnavailableReferences(
            Player player,
            TeamPresetSnapshot source)
        {
            // Each predicate tests current ownership; skills count as owned only when their level
            // is above zero.
            return TeamPresetApplyCandidateService.Build(
                source,
                iid => player.GetUnit(iid) != null,
                shapeId => player.Role.ShapeContainer.Get(shapeId) != null,
                skillId => PlayerExtension.GetShapeSkillLevel(player, skillId) > 0,
                skillId => PlayerExtension.GetCollectionSkillLevel(player, skillId) > 0,
                iid => player.Role.EngramForgeItems.Get(iid) != null);
        }

        /// <summary>
        /// Cuts skill and engram entries down to what the player has unlocked and the target team
        /// allows, without reporting conflicts.
        /// </summary>
        private static void TrimLockedPeripheralSlots(
            Player player,
            RoleTeamConfig config,
            TeamPresetSnapshot candidate)
        {
            if (player == null || config == null || candidate == null) return;

            // A locked system gives a limit of zero, which clears the whole list; a config limit
            // can only lower the unlocked count, never raise it.
            int maxShape = player.IsUnlock((int)SystemId.Shape) ? player.GetShapeUnlockSlot() : 0;
            if (config.IsLimitCastleSkill) maxShape = Math.Min(maxShape, config.CastleSkill);
            ClearSkillsOutsideLimit(candidate.ShapeSkills, maxShape);

            int maxCollection = player.IsUnlock((int)SystemId.Collection)
                ? player.GetCollectUnlockSlot()
                : 0;
            if (config.IsLimitCollectSkill) maxCollection = Math.Min(maxCollection, config.CollectSkill);
            ClearSkillsOutsideLimit(candidate.CollectionSkills, maxCollection);

            // Engram slots run from 1 to 4; EngramSkill of zero or below means no extra config
            // cap.
            int maxEngram = player.IsUnlock((int)SystemId.EngramForge)
                ? 4
                : 0;
            if (config.EngramSkill > 0) maxEngram = Math.Min(maxEngram, config.EngramSkill);
            RemoveLockedEngramSlots(player.Role.EngramForgeInfo, candidate.EngramForgeSkillLayout, maxEngram);
        }

        private static void ClearSkillsOutsideLimit(List<int> skills, int limit)
        {
            if (skills == null) return;
            limit = Math.Max(0, limit);
            // Entries are zeroed, not removed, so list length and slot positions stay the same;
            // [5,7,9] with limit 2 becomes [5,7,0].
            for (int i = limit; i < skills.Count; i++)
                skills[i] = 0;
        }

        private static void RemoveLockedEngramSlots(
            EngramForgeInfo info,
            List<DData> layout,
            int limit)
        {
            if (layout == null) return;
            int safeLimit = Math.Max(0, limit);
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = layout.Count - 1; i >= 0; i--)
            {
                int slot = TeamPresetSnapshot.GetEngramForgeSkillSlot(layout[i]);
                // Drops an entry whose slot is outside 1..limit or is not unlocked in the player's
                // engram data, even if it is within the limit.
                if (slot < 1 || slot > safeLimit ||
                    !EngramForgeEquipHelper.IsSlotUnlocked(info, slot))
                    layout.RemoveAt(i);
            }
        }

        private static void PreserveTargetCastle(TeamEns team, TeamPresetSnapshot candidate)
        {
            string castleKey = UnitSlotConfig.KEY(10000);
            long castleIid = team.Slots?.QueryLong(castleKey) ?? 0L;
            // If the team's slot data holds no castle, the castle from the team's domain is used
            // instead.
            if (castleIid <= 0L) castleIid = team.Domain?.Castle?.IID ?? 0L;
            if (castleIid > 0L) candidate.Slots.SetLong(castleKey, castleIid);
            else candidate.Slots.Remove(castleKey);
        }

        /// <summary>
        /// For targets that forbid assists, removes every reinforcement unit along with its skill
        /// appointments and reinforcement links, then adds one warning for the team.
        /// </summary>
        private static void RemoveUnsupportedReinforcements(
            TeamPresetEns preset,
            RoleTeamConfig config,
            TeamPresetSnapshot candidate,
            int teamIndex,
            TeamPresetConflictResult conflicts)
        {
            if (!config.NoAssist || candidate?.Slots == null) return;
            HashSet<long> removedIids = new HashSet<long>();
            List<string> keys = new List<string>();
            // Matching keys are gathered first and changed after the loop, so Slots is not written
            // while its keys are being enumerated.
            foreach (string key in candidate.Slots.Keys)
            {
                int slot = UnitSlotConfig.KEY(key);
                if (!UnitSlotConfigCategory.Instance.IsReinforcements(slot)) continue;
                long iid = candidate.Slots.QueryLong(key);
                if (iid <= 0L) continue;
                removedIids.Add(iid);
                keys.Add(key);
            }
            if (keys.Count == 0) return;

            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                candidate.Slots.SetLong(key, 0L);
                candidate.UnitIds?.SetInt(key, 0);
            }
            if (candidate.SkillAppoint != null)
            {
                List<string> appointKeys = new List<string>(candidate.SkillAppoint.Keys);
                for (int i = 0; i < appointKeys.Count; i++)
                {
                    string key = appointKeys[i];
                    // Any skill appointment that points at a removed unit is cleared so it cannot
                    // reference a unit that is no longer seated.
                    if (removedIids.Contains(candidate.SkillAppoint.QueryLong(key)))
                        candidate.SkillAppoint.SetLong(key, 0L);
                }
            }
            // The reinforcement map is replaced with an empty one, since every unit it could link
            // was just removed.
            candidate.ReinforcementsSet = new DData();
            AddWarning(conflicts, TeamPresetConflictCode.ReinforcementRemoved,
                preset.PresetId, teamIndex, config.TeamType, 501, 0L);
        }

        /// <summary>
        /// For count-limited targets, clears hero slots that exceed the allowed number, keeping the
        /// lowest slot numbers first.
        /// </summary>
        private static void TrimHeroesToTargetLimit(
            Player player,
            RoleTeamConfig config,
            TeamPresetSnapshot candidate)
        {
            if (!config.IsLimitNum || candidate?.Slots == null) return;
            List<int> heroSlots = new List<int>();
            foreach (string key in candidate.Slots.Keys)
            {
                int slot = UnitSlotConfig.KEY(key);
                UnitSlotConfig slotConfig = UnitSlotConfigCategory.Instance.Get(slot);
                if (slotConfig == null || !slotConfig.UnitType.IsHero()) continue;
                UnitEns unit = player.GetUnit(candidate.Slots.QueryLong(key));
                // Only owned units that pass CanTakeOn count toward the limit; others are left for
                // the validators.
                if (unit != null && unit.CanTakeOn()) heroSlots.Add(slot);
            }
            heroSlots.Sort();
            if (config.HeroNum > 0)
            {
                // With HeroNum 2 and heroes in three slots, the first two slots after sorting stay
                // and the third is cleared.
                for (int i = config.HeroNum; i < heroSlots.Count; i++)
                    candidate.Slots.SetLong(UnitSlotConfig.KEY(heroSlots[i]), 0L);
                return;
            }

            int guardCount = 0;
            int chargerCount = 0;
            for (int i = 0; i < heroSlots.Count; i++)
            {
                int slot = heroSlots[i];
                UnitType unitType = UnitSlotConfigCategory.Instance.GetSlotUnitType(slot);
                // The prefix increment runs only when the type matches, because && short-circuits,
                // so each counter counts its own type; with GuardNum 1, the second guard slot in
                // order is cleared.
                bool remove = unitType == UnitType.Guard && ++guardCount > Math.Max(0, config.GuardNum);
                remove |= unitType == UnitType.Charger && ++chargerCount > Math.Max(0, config.ChargerNum);
                if (remove) candidate.Slots.SetLong(UnitSlotConfig.KEY(slot), 0L);
            }
        }

        /// <summary>
        /// Checks each seated unit against the target's slot types, unlocks, hero eligibility,
        /// class uniqueness and config bans, then checks per-team counts.
        /// </summary>
        private static void ValidateTargetSlots(
            Player player,
            TeamPresetEns preset,
            RoleTeamConfig config,
            TeamPresetSnapshot candidate,
            int teamIndex,
            HashSet<int> heroClassIds,
            TeamPresetConflictResult conflicts)
        {
            int heroCount = 0;
            int guardCount = 0;
            int chargerCount = 0;
            int reinforcementCount = 0;
            foreach (string key in candidate.Slots.Keys)
            {
                int slot = UnitSlotConfig.KEY(key);
                long iid = candidate.Slots.QueryLong(key);
                UnitEns unit = player.GetUnit(iid);
                UnitSlotConfig slotConfig = UnitSlotConfigCategory.Instance.Get(slot);
                // Slots whose iid resolves to no unit are skipped; FilterUnavailableReferences has
                // already handled units the player does not own.
                if (unit != null)
                {
                    UnitType unitType = unit.Config().UnitType;
                    bool reinforcementSlot = slotConfig?.UnitType == UnitType.Reinforcements;
                    // A slot with no config never matches, which blocks the unit. Heroes of any
                    // hero type may also sit in a reinforcement slot.
                    bool typeSlot = slotConfig != null &&
                        (slotConfig.UnitType == unitType || (unitType.IsHero() && reinforcementSlot));
                    if (!typeSlot)
                    {
                        AddBlock(conflicts, TeamPresetConflictCode.SlotTypeConflict,
                            preset.PresetId, teamIndex, config.TeamType, slot, iid);
                        continue;
                    }
                    if (!player.IsSlotUnlock(slot))
                    {
                        AddBlock(conflicts, TeamPresetConflictCode.UnitSlotLocked,
                            preset.PresetId, teamIndex, config.TeamType, slot, iid);
                        continue;
                    }
                    if (unitType.IsHero())
                    {
                        // An ineligible hero gives a warning and its slot is cleared, so it is
                        // left out of the counts and the class check that follow.
                        TeamPresetConflictCode eligibility =
                            TeamUnitUpRuleService.GetPresetEligibilityConflict(unit);
                        if (eligibility != TeamPresetConflictCode.None)
                        {
                            TeamPresetConflictItem item = new TeamPresetConflictItem
                            {
                                Code = eligibility,
                                Severity = TeamPresetConflictSeverity.Warning,
                                PresetId = preset.PresetId,
                                TeamIndex = teamIndex,
                                Slot = slot,
                                UnitIid = iid,
                                TargetTeamType = (int)config.TeamType,
                            };
                            conflicts.Add(item);
                            candidate.Slots.SetLong(key, 0L);
                            continue;
                        }
                        // Reinforcement heroes are counted apart from the team's hero, guard and
                        // charger totals.
                        if (reinforcementSlot) reinforcementCount++;
                        else
                        {
                            heroCount++;
                            if (unitType == UnitType.Guard) guardCount++;
                            if (unitType == UnitType.Charger) chargerCount++;
                        }
                        if (!heroClassIds.Add(unit.UnitId))
                            AddBlock(conflicts, TeamPresetConflictCode.ClassConflict,
                                preset.PresetId, teamIndex, config.TeamType, slot, iid);
                    }
                    if (config.IsLimitNum && (
                        (unitType == UnitType.Turret && config.NoTurret) ||
                        (unitType == UnitType.Armor && config.NoArmor)))
                        AddBlock(conflicts, TeamPresetConflictCode.RuleConflict,
                            preset.PresetId, teamIndex, config.TeamType, slot, iid);
                }
            }

            // Mirrors TrimHeroesToTargetLimit: a positive HeroNum caps all heroes, otherwise
            // guards and chargers are capped separately.
            if (config.IsLimitNum &&
                ((config.HeroNum > 0 && heroCount > config.HeroNum) ||
                 (config.HeroNum <= 0 && (guardCount > config.GuardNum || chargerCount > config.ChargerNum))))
                AddBlock(conflicts, TeamPresetConflictCode.UnitCountLimit,
                    preset.PresetId, teamIndex, config.TeamType, 0, 0L);
            // At most one reinforcement hero is allowed, or none when the target forbids assists.
            int allowedReinforcements = config.NoAssist ? 0 : 1;
            if (reinforcementCount > allowedReinforcements)
                AddBlock(conflicts, TeamPresetConflictCode.ReinforcementRemoved,
                    preset.PresetId, teamIndex, config.TeamType, 501, 0L);
        }

        /// <summary>
        /// Counts non-zero shape and collection skills and blocks if either count is above the same
        /// caps that TrimLockedPeripheralSlots applied.
        /// </summary>
        private static void ValidateSkillLimits(
            Player player,
            TeamPresetEns preset,
            RoleTeamConfig config,
            TeamPresetSnapshot candidate,
            int teamIndex,
            TeamPresetConflictResult conflicts)
        {
            int shapeCount = CountPositive(candidate.ShapeSkills);
            int collectCount = CountPositive(candidate.CollectionSkills);
            int maxShape = player.IsUnlock((int)SystemId.Shape) ? player.GetShapeUnlockSlot() : 0;
            int maxCollection = player.IsUnlock((int)SystemId.Collection) ? player.GetCollectUnlockSlot() : 0;
            if (config.IsLimitCastleSkill) maxShape = Math.Min(maxShape, config.CastleSkill);
            if (config.IsLimitCollectSkill) maxCollection = Math.Min(maxCollection, config.CollectSkill);
            if (shapeCount > maxShape)
                AddBlock(conflicts, TeamPresetConflictCode.ShapeSkillLimit,
                    preset.PresetId, teamIndex, config.TeamType, 0, 0L);
            if (collectCount > maxCollection)
                AddBlock(conflicts, TeamPresetConflictCode.CollectSkillLimit,
                    preset.PresetId, teamIndex, config.TeamType, 0, 0L);
        }

        /// <summary>
        /// Writes all candidates to the live teams and profile; if any step throws, every team and
        /// the three skill containers are put back from copies taken up front.
        /// </summary>
        private static DData Commit(
            Player player,
            TeamPresetEns preset,
            List<ApplyCandidate> candidates,
            TeamPresetConflictResult conflicts)
        {
            // Snapshots are captured for every team before anything changes, so a rollback can
            // restore even teams that were never reached.
            List<TeamPresetSnapshot> originals = new List<TeamPresetSnapshot>(candidates.Count);
            for (int i = 0; i < candidates.Count; i++)
                originals.Add(TeamPresetSnapshotService.Capture(player.Role, candidates[i].Team, candidates[i].Config.TeamType));
            // The shape, collection and engram "p6" containers are cloned because
            // ApplyPeripheralLayout edits them in place.
            DData oldShape = TeamPresetSnapshotService.CloneData(player.Profile.SkillSlotsData);
            DData oldCollection = TeamPresetSnapshotService.CloneData(player.Profile.CollectionSkillsData);
            DData oldEngram = TeamPresetSnapshotService.CloneData(player.Role.EngramForgeInfo.GetData("p6"));

            bool engramChanged = false;
            try
            {
                // Every team is cleared before any team is filled, so a unit moving from one
                // target team to another is already out of its old slot when UnitUp seats it.
                for (int i = 0; i < candidates.Count; i++)
                    ClearChangedSlots(candidates[i]);
                // Each call reports whether the engram layout changed; the results are OR'd so one
                // change is enough to trigger the refresh below.
                for (int i = 0; i < candidates.Count; i++)
                    engramChanged |= ApplyOneCandidate(player, candidates[i]);
            }
            catch (Exception ex)
            {
                for (int i = 0; i < candidates.Count; i++)
                    RestoreTeam(player, candidates[i].Team, originals[i]);
                // A null clone becomes an empty container, so these fields are never left null
                // after a rollback.
                player.Profile.SkillSlotsData = oldShape ?? new DData();
                player.Profile.CollectionSkillsData = oldCollection ?? new DData();
                player.Role.EngramForgeInfo.SetData("p6", oldEngram ?? new DData());
                Log.Error($"TeamPreset apply rollback: preset={preset.PresetId}, teams={candidates.Count}, error={ex.GetType().Name}");
                return ResponseUtil.CommonError("Data_Error");
            }

            // The engram refresh and the extra message run only after a successful commit in which
            // some engram slot actually changed.
            if (engramChanged)
            {
                player.Role.CultivateData.RefreshEngramForgeItemAttr();
                player.AddExtraMessage(11, 51L);
            }
            DData response = ResponseUtil.Success;
            response.SetLong("id", preset.PresetId);
            response.SetBoolean("applied", true);
            response.SetBoolean("tip", true);
            DData conflictData = TeamPresetServerService.ConflictResponse(conflicts, false);
            // Conflicts from the final build go back to the client, with an empty list when there
            // are none.
            response.Set("conflicts", conflictData.QueryDataList("conflicts") ?? new List<DData>());
            return response;
        }

        /// <summary>
        /// Seats the snapshot's units into one team, then sets skill appointments, reinforcements
        /// and the peripheral layouts; returns whether the engram layout changed.
        /// </summary>
        private static bool ApplyOneCandidate(Player player, ApplyCandidate candidate)
        {
            TeamEns team = candidate.Team;
            TeamPresetSnapshot snapshot = candidate.Snapshot;
            List<int> slots = GetSortedSlots(snapshot.Slots);
            for (int i = 0; i < slots.Count; i++)
            {
                int slot = slots[i];
                if (slot == 10000) continue;
                long iid = snapshot.Slots.QueryLong(UnitSlotConfig.KEY(slot));
                if (iid <= 0L) continue;
                UnitEns current = team.GetUnit(slot);
                // A unit already in its target slot is left alone, so unchanged slots cost no
                // unit-up call.
                if (current?.IID != iid)
                {
                    UnitEns unit = player.GetUnit(iid);
                    // Throwing here sends Commit into its rollback path.
                    if (unit == null) throw new InvalidOperationException($"TeamPreset apply unit missing: {iid}");
                    team.UnitUp(slot, unit);
                }
            }
            // A clone is written so later edits to the snapshot do not reach the live team.
            team.SkillAppoint = TeamPresetSnapshotService.CloneData(snapshot.SkillAppoint) ?? new DData();
            ImportReinforcements(team, snapshot.ReinforcementsSet);
            team.RefreshSlots(false, false);
            return ApplyPeripheralLayout(player, team, candidate.Config.TeamType, snapshot);
        }

        /// <summary>
        /// Unseats every unit whose slot will hold a different iid or none; matching slots and the
        /// castle slot stay untouched.
        /// </summary>
        private static void ClearChangedSlots(ApplyCandidate candidate)
        {
            TeamEns team = candidate.Team;
            DData targetSlots = candidate.Snapshot.Slots;
            List<int> slots = GetSortedSlots(team.Slots);
            for (int i = 0; i < slots.Count; i++)
            {
                int slot = slots[i];
                if (slot == 10000) continue;
                long currentIid = team.Slots.QueryLong(UnitSlotConfig.KEY(slot));
                long targetIid = targetSlots?.QueryLong(UnitSlotConfig.KEY(slot)) ?? 0L;
                if (currentIid > 0L && currentIid != targetIid)
                    team.UnitDown(slot);
            }
        }

        /// <summary>
        /// Returns only slots with a positive iid, in ascending order; null data gives an empty
        /// list.
        /// </summary>
        private static List<int> GetSortedSlots(DData slotsData)
        {
            List<int> slots = new List<int>();
            if (slotsData == null) return slots;
            foreach (string key in slotsData.Keys)
            {
                int slot = UnitSlotConfig.KEY(key);
                if (slotsData.QueryLong(key) > 0L) slots.Add(slot);
            }
            slots.Sort();
            return slots;
        }

        /// <summary>
        /// Writes the shape, the shape and collection skill lists, and the engram layout for one
        /// team type; returns true only when the engram layout was rewritten.
        /// </summary>
        internal static bool ApplyPeripheralLayout(
            Player player,
            TeamEns team,
            TeamType teamType,
            TeamPresetSnapshot snapshot)
        {
            if (player == null || team == null || snapshot == null) return false;
            if (team.Shape != snapshot.Shape) team.SetShape(snapshot.Shape);
            // Shape and Collection use field-level slot reads/writes. Replacing
            // their whole containers would discard unrelated in-memory state.
            if (player.Profile.SkillSlotsData == null) player.Profile.SkillSlotsData = new DData();
            SetSkillLayout(player.Profile.SkillSlotsData, teamType, snapshot.ShapeSkills);
            // Passes the same instance back through the setter after the in-place edit, so the
            // setter runs without the container being replaced.
            player.Profile.SkillSlotsData = player.Profile.SkillSlotsData;
            if (player.Profile.CollectionSkillsData == null) player.Profile.CollectionSkillsData = new DData();
            SetSkillLayout(player.Profile.CollectionSkillsData, teamType, snapshot.CollectionSkills);
            player.Profile.CollectionSkillsData = player.Profile.CollectionSkillsData;
            return SetEngramLayout(player.Role.EngramForgeInfo, teamType, snapshot.EngramForgeSkillLayout);
        }

        /// <summary>
        /// Restores a team by writing its saved slot data directly rather than through UnitUp and
        /// UnitDown, then announces the units whose presence changed.
        /// </summary>
        private static void RestoreTeam(Player player, TeamEns team, TeamPresetSnapshot snapshot)
        {
            // The current slots are copied first, as the before state for RefreshChangedSlots.
            DData oldSlots = TeamPresetSnapshotService.CloneData(team.Slots) ?? new DData();
            team.Slots = TeamPresetSnapshotService.CloneData(snapshot.Slots) ?? new DData();
            team.SkillAppoint = TeamPresetSnapshotService.CloneData(snapshot.SkillAppoint) ?? new DData();
            ImportReinforcements(team, snapshot.ReinforcementsSet);
            team.RefreshSlots(false, false);
            RefreshChangedSlots(player, team, oldSlots, snapshot.Slots);
            if (team.Shape != snapshot.Shape) team.SetShape(snapshot.Shape);
        }

        /// <summary>
        /// Compares by unit iid: units only in the old data and units only in the new data each get
        /// one RefreshSlotChange with their slot; units in both are not announced.
        /// </summary>
        private static void RefreshChangedSlots(Player player, TeamEns team, DData oldSlots, DData newSlots)
        {
            Dictionary<long, int> oldMap = new Dictionary<long, int>();
            Dictionary<long, int> newMap = new Dictionary<long, int>();
            CollectUnitSlots(oldSlots, oldMap);
            CollectUnitSlots(newSlots, newMap);
            foreach (KeyValuePair<long, int> pair in oldMap)
            {
                if (!newMap.ContainsKey(pair.Key))
                    player.Role.Team.RefreshSlotChange(team.No, pair.Value, pair.Key);
            }
            foreach (KeyValuePair<long, int> pair in newMap)
            {
                if (!oldMap.ContainsKey(pair.Key))
                    player.Role.Team.RefreshSlotChange(team.No, pair.Value, pair.Key);
            }
        }

        private static void CollectUnitSlots(DData slots, Dictionary<long, int> result)
        {
            if (slots == null) return;
            foreach (string key in slots.Keys)
            {
                long iid = slots.QueryLong(key);
                // If one iid appears under two keys, the later key wins.
                if (iid > 0L) result[iid] = UnitSlotConfig.KEY(key);
            }
        }

        private static void ImportReinforcements(TeamEns team, DData data)
        {
            // Existing links are always cleared first, so null data leaves the team with no
            // reinforcement links.
            team.ClearReinforcementsSet();
            if (data == null) return;
            foreach (KeyValuePair<string, object> pair in data)
            {
                // Keys are castle slots as text; a key that does not parse is skipped.
                if (!int.TryParse(pair.Key, out int castleSlot)) continue;
                List<int> heroIndexes = TeamPresetSnapshotService.GetReinforcementHeroIndexes(pair.Value);
                for (int i = 0; i < heroIndexes.Count; i++)
                {
                    int heroSlot = TeamPresetSnapshotService.GetHeroSlot(heroIndexes[i]);
                    if (heroSlot > 0)
                        team.SetReinforcementsSet(heroSlot, castleSlot, true);
                }
            }
        }

        private static void SetSkillLayout(DData storage, TeamType teamType, List<int> layout)
        {
            // Team types that do not keep their own skill set share the Default entry, so writing
            // one overwrites the layout for all of them.
            if (!TeamConfig.IsMultiSkillMutex(teamType)) teamType = TeamType.Default;
            // The list is copied, so the stored layout does not share an instance with the
            // snapshot.
            storage.Set(((int)teamType).ToString(), layout == null
                ? new List<int>()
                : new List<int>(layout));
        }

        private static bool SetEngramLayout(EngramForgeInfo info, TeamType teamType, List<DData> layout)
        {
            teamType = EngramForgeInfoExtension.NormalizeEquipTeamType(teamType);
            // Arrays are indexed by slot number 1..4; index 0 is never used.
            long[] purposes = new long[5];
            long[] children = new long[5];
            if (layout != null)
            {
                for (int i = 0; i < layout.Count; i++)
                {
                    long iid = TeamPresetSnapshot.GetEngramForgeSkillIid(layout[i]);
                    int slot = TeamPresetSnapshot.GetEngramForgeSkillSlot(layout[i]);
                    // Entries with no iid or a slot outside 1..4 are ignored; a later entry for
                    // the same slot overwrites an earlier one.
                    if (iid <= 0L || slot < 1 || slot > 4) continue;
                    if (TeamPresetSnapshot.IsEngramForgeChildSkill(layout[i])) children[slot] = iid;
                    else purposes[slot] = iid;
                }
            }

            bool changed = false;
            for (int slot = 1; slot <= 4; slot++)
            {
                if (info.GetEquipIid(teamType, slot) != purposes[slot] ||
                    info.GetEquipChildIid(teamType, slot) != children[slot])
                {
                    changed = true;
                    break;
                }
            }
            // An unchanged layout returns false without any writes, which keeps Commit from
            // running the engram refresh.
            if (!changed) return false;
            // Clear first, then write the whole layout, so swaps cannot
            // clobber an iid that has not moved yet.
            for (int slot = 1; slot <= 4; slot++)
                info.ClearEquipSlot(teamType, slot);
            for (int slot = 1; slot <= 4; slot++)
            {
                if (purposes[slot] > 0L) info.SetEquipIid(teamType, slot, purposes[slot]);
                if (children[slot] > 0L) info.SetEquipChildIid(teamType, slot, children[slot]);
            }
            return true;
        }

        /// <summary>
        /// Counts entries above zero; null counts as zero.
        /// </summary>
        private static int CountPositive(List<int> values)
        {
            int count = 0;
            if (values != null)
                for (int i = 0; i < values.Count; i++)
                    if (values[i] > 0) count++;
            return count;
        }

        /// <summary>
        /// Same item as AddWarning except for Block severity.
        /// </summary>
        private static void AddBlock(TeamPresetConflictResult result, TeamPresetConflictCode code,
            long presetId, int teamIndex, TeamType teamType, int slot, long iid)
        {
            result.Add(new TeamPresetConflictItem
            {
                Code = code,
                Severity = TeamPresetConflictSeverity.Block,
                PresetId = presetId,
                TeamIndex = teamIndex,
                Slot = slot,
                UnitIid = iid,
                TargetTeamType = (int)teamType,
            });
        }

        private static void AddWarning(TeamPresetConflictResult result, TeamPresetConflictCode code,
            long presetId, int teamIndex, TeamType teamType, int slot, long iid)
        {
            result.Add(new TeamPresetConflictItem
            {
                Code = code,
                Severity = TeamPresetConflictSeverity.Warning,
                PresetId = presetId,
                TeamIndex = teamIndex,
                Slot = slot,
                UnitIid = iid,
                TargetTeamType = (int)teamType,
            });
        }

        /// <summary>
        /// Sweeps expired entries, then removes and returns the token's entry under the lock, so
        /// two concurrent Apply calls cannot both get it.
        /// </summary>
        private static PendingApply TakePending(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            lock (PendingLock)
            {
                RemoveExpiredLocked(DateMgr.Game.Now);
                PendingApply pending;
                if (!Pending.TryGetValue(token, out pending)) return null;
                Pending.Remove(token);
                return pending;
            }
        }

        /// <summary>
        /// Must be called with PendingLock held. Keys are gathered first and removed after the
        /// enumeration ends.
        /// </summary>
        private static void RemoveExpiredLocked(int now)
        {
            List<string> remove = new List<string>();
            foreach (KeyValuePair<string, PendingApply> pair in Pending)
                if (pair.Value.ExpiresAt < now) remove.Add(pair.Key);
            for (int i = 0; i < remove.Count; i++)
                Pending.Remove(remove[i]);
        }

        private static List<int> GetConfigIds(List<RoleTeamConfig> configs)
        {
            List<int> ids = new List<int>(configs.Count);
            for (int i = 0; i < configs.Count; i++) ids.Add(configs[i].Id);
            return ids;
        }

        /// <summary>
        /// Order matters: the same ids in a different order do not match.
        /// </summary>
        private static bool SameConfigIds(List<RoleTeamConfig> configs, List<int> expected)
        {
            if (configs == null || expected == null || configs.Count != expected.Count) return false;
            for (int i = 0; i < configs.Count; i++)
                if (configs[i].Id != expected[i]) return false;
            return true;
        }

        /// <summary>
        /// PresetId is left out of the key because Apply reloads the same preset id; each key is
        /// code, severity, team index, slot, iid and team type joined by colons.
        /// </summary>
        private static List<string> GetConflictKeys(TeamPresetConflictResult conflicts)
        {
            List<string> keys = new List<string>(conflicts.Items.Count);
            for (int i = 0; i < conflicts.Items.Count; i++)
            {
                TeamPresetConflictItem item = conflicts.Items[i];
                keys.Add($"{(int)item.Code}:{(int)item.Severity}:{item.TeamIndex}:{item.Slot}:{item.UnitIid}:{item.TargetTeamType}");
            }
            return keys;
        }

        /// <summary>
        /// Ordinal, position-by-position match: extra, missing or reordered conflicts all count as
        /// a mismatch.
        /// </summary>
        private static bool SameConflictKeys(TeamPresetConflictResult conflicts, List<string> expected)
        {
            List<string> keys = GetConflictKeys(conflicts);
            if (expected == null || keys.Count != expected.Count) return false;
            for (int i = 0; i < keys.Count; i++)
                if (!string.Equals(keys[i], expected[i], StringComparison.Ordinal)) return false;
            return true;
        }
    }
}
