/*
 * Checks a list of team snapshots in one preset against config limits and caller-supplied lookups,
 * and returns every conflict found as one sorted result. Validate wraps each raw DData in a
 * TeamPresetSnapshot and runs the per-team checks in a fixed order. It passes shared HashSets to
 * those checks, so units, shapes, skills and engram forges are caught when repeated across teams,
 * not only within one team. Lookups come from delegates on TeamPresetRuleContext, and a null
 * delegate skips its check. Duplicates and limit breaches are Fatal, unavailable references are
 * Warning, and Create stamps each item with the preset id and target team type.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Caller-filled inputs for Validate: the ids copied onto every conflict, the expected team
    /// count, and delegates keyed by unit iid, shape id, skill id or engram iid. Any delegate may
    /// be null; Validate then skips that check or falls back as noted where it is used.
    /// </summary>
    public sealed class TeamPresetRuleContext
    {
        public long PresetId { get; set; }
        /// <summary>
        /// Zero or less turns off the team-count check and makes the config lookup use the actual
        /// snapshot count instead.
        /// </summary>
        public int ExpectedTeamCount { get; set; }
        public int TargetTeamType { get; set; }
        public Func<long, TeamPresetUnitReferenceKind> GetUnitKind { get; set; }
        public Func<long, int> GetUnitId { get; set; }
        /// <summary>
        /// A null result falls back to the slot config's unit type in ValidatePresetLimits.
        /// </summary>
        public Func<long, UnitType?> GetUnitType { get; set; }
        public Func<long, bool> IsUnitAvailable { get; set; }
        /// <summary>
        /// Returns None when the hero is eligible; any other code is added as a Fatal item, and
        /// only for available Hero-kind units.
        /// </summary>
        public Func<long, TeamPresetConflictCode> GetUnitEligibilityConflict { get; set; }
        public Func<int, bool> IsShapeAvailable { get; set; }
        public Func<int, bool> IsShapeSkillAvailable { get; set; }
        public Func<int, bool> IsCollectionSkillAvailable { get; set; }
        public Func<long, bool> IsEngramForgeAvailable { get; set; }
        /// <summary>
        /// A class id of 0 or less is not tracked, so only positive class ids can count as
        /// duplicates.
        /// </summary>
        public Func<long, int> GetEngramForgeClassId { get; set; }
    }

    public static class TeamPresetRuleService
    {
        public static TeamPresetConflictResult Validate(IList<DData> snapshots, TeamPresetRuleContext context)
        {
            // A null context becomes an empty one, so every delegate-based check is skipped and no
            // team-count check runs.
            if (context == null)
            {
                context = new TeamPresetRuleContext();
            }

            TeamPresetConflictResult result = new TeamPresetConflictResult();
            int count = snapshots != null ? snapshots.Count : 0;
            // Example: ExpectedTeamCount 3 with 2 snapshots adds one Fatal TeamCountMismatch with
            // team index -1, and the 2 teams are still validated.
            if (context.ExpectedTeamCount > 0 && count != context.ExpectedTeamCount)
            {
                result.Add(Create(context, TeamPresetConflictCode.TeamCountMismatch, TeamPresetConflictSeverity.Fatal, -1, 0, 0));
            }

            // These sets live across the whole loop, so a value used in team 0 and again in team 2
            // is reported at team 2.
            HashSet<long> seenUnitIids = new HashSet<long>();
            HashSet<int> seenHeroUnitIds = new HashSet<int>();
            HashSet<int> seenShapes = new HashSet<int>();
            HashSet<int> seenShapeSkills = new HashSet<int>();
            HashSet<int> seenCollectionSkills = new HashSet<int>();
            HashSet<long> seenEngramIids = new HashSet<long>();
            HashSet<int> seenEngramClassIds = new HashSet<int>();
            // Looked up once for the whole preset; a null config is reported once per team in
            // ValidatePresetLimits.
            TeamPresetConfig config = TeamPresetConfigCategory.Instance.GetConfig(context.ExpectedTeamCount > 0 ? context.ExpectedTeamCount : count);

            for (int i = 0; i < count; i++)
            {
                TeamPresetSnapshot snapshot = new TeamPresetSnapshot(snapshots[i]);
                ValidatePresetLimits(snapshot, i, context, config, result);
                ValidateUnits(snapshot, i, context, seenUnitIids, seenHeroUnitIds, result);
                ValidateShape(snapshot.Shape, i, context, seenShapes, result);
                ValidateIntSkills(snapshot.ShapeSkills, i, context, seenShapeSkills,
                    TeamPresetConflictCode.DuplicateShapeSkill, TeamPresetConflictCode.InvalidShapeSkill,
                    context.IsShapeSkillAvailable, result);
                ValidateIntSkills(snapshot.CollectionSkills, i, context, seenCollectionSkills,
                    TeamPresetConflictCode.DuplicateCollectionSkill, TeamPresetConflictCode.InvalidCollectionSkill,
                    context.IsCollectionSkillAvailable, result);
                ValidateEngramForge(snapshot.EngramForgeSkillLayout, i, context, seenEngramIids, seenEngramClassIds, result);
            }

            // Items are added team by team and check by check, and Sort is called once after all
            // of them are in.
            result.Sort();
            return result;
        }

        /// <summary>
        /// Counts the heroes in the team's slots, then compares those counts and the skill layouts
        /// against config. A missing config yields one Fatal item and skips every limit check for
        /// that team.
        /// </summary>
        private static void ValidatePresetLimits(TeamPresetSnapshot snapshot, int teamIndex, TeamPresetRuleContext context,
            TeamPresetConfig config, TeamPresetConflictResult result)
        {
            if (config == null)
            {
                result.Add(Create(context, TeamPresetConflictCode.PresetConfigMissing, TeamPresetConflictSeverity.Fatal, teamIndex, 0, 0));
                return;
            }

            int mainHeroCount = 0;
            int guardCount = 0;
            int chargerCount = 0;
            int reinforcementCount = 0;
            if (snapshot.Slots != null)
            {
                foreach (string key in snapshot.Slots.Keys)
                {
                    long iid = snapshot.Slots.QueryLong(key, 0);
                    if (iid <= 0)
                    {
                        continue;
                    }

                    int slot = UnitSlotConfig.KEY(key);
                    UnitSlotConfig slotConfig = UnitSlotConfigCategory.Instance.Get(slot);
                    // The delegate's type wins, then the slot config's type; with neither, Monster
                    // is used, and the IsHero test below decides on that.
                    UnitType unitType = context.GetUnitType?.Invoke(iid) ?? slotConfig?.UnitType ?? UnitType.Monster;
                    if (!unitType.IsHero())
                    {
                        continue;
                    }
                    // Reinforcement status comes from the slot config, not the unit, so a hero in
                    // such a slot counts only toward the reinforcement limit.
                    if (slotConfig?.UnitType == UnitType.Reinforcements)
                    {
                        reinforcementCount++;
                        continue;
                    }

                    // Guards and chargers also count as main heroes, and the config receives all
                    // three totals.
                    mainHeroCount++;
                    if (unitType == UnitType.Guard)
                    {
                        guardCount++;
                    }
                    if (unitType == UnitType.Charger)
                    {
                        chargerCount++;
                    }
                }
            }

            if (config.IsHeroCountExceeded(mainHeroCount, guardCount, chargerCount))
            {
                result.Add(Create(context, TeamPresetConflictCode.HeroCountExceeded, TeamPresetConflictSeverity.Fatal, teamIndex, 0, 0));
            }
            if (config.IsReinforcementCountExceeded(reinforcementCount))
            {
                // 501 is passed as the slot value as it stands; the other limit items use 0.
                result.Add(Create(context, TeamPresetConflictCode.ReinforcementCountExceeded, TeamPresetConflictSeverity.Fatal, teamIndex, 501, 0));
            }
            // Shape and collection skill limits are positional, while the engram limit compares
            // each cell's slot number.
            if (ExceedsIntSkillLimit(snapshot.ShapeSkills, config.CastleSkill))
            {
                result.Add(Create(context, TeamPresetConflictCode.ShapeSkillCountExceeded, TeamPresetConflictSeverity.Fatal, teamIndex, 0, 0));
            }
            if (ExceedsIntSkillLimit(snapshot.CollectionSkills, config.CollectSkill))
            {
                result.Add(Create(context, TeamPresetConflictCode.CollectionSkillCountExceeded, TeamPresetConflictSeverity.Fatal, teamIndex, 0, 0));
            }
            if (ExceedsEngramSkillLimit(snapshot.EngramForgeSkillLayout, config.EngramSkill))
            {
                result.Add(Create(context, TeamPresetConflictCode.EngramSkillCountExceeded, TeamPresetConflictSeverity.Fatal, teamIndex, 0, 0));
            }
        }

        /// <summary>
        /// Returns true when a positive skill sits at a zero-based index at or beyond limit; empty
        /// entries past the limit are allowed. Example: with limit 2, [5,0,7] gives true from index
        /// 2, while [5,7,0] gives false.
        /// </summary>
        private static bool ExceedsIntSkillLimit(List<int> skills, int limit)
        {
            if (skills == null)
            {
                return false;
            }
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i] > 0 && i >= limit)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the int lists, this tests the slot value read from each cell with a strict
        /// greater-than, and ignores cells whose iid is not positive. Example: with limit 2, a
        /// filled cell at slot 3 gives true, but one at slot 2 does not.
        /// </summary>
        private static bool ExceedsEngramSkillLimit(List<DData> layout, int limit)
        {
            if (layout == null)
            {
                return false;
            }
            for (int i = 0; i < layout.Count; i++)
            {
                DData cell = layout[i];
                if (TeamPresetSnapshot.GetEngramForgeSkillIid(cell) > 0 && TeamPresetSnapshot.GetEngramForgeSkillSlot(cell) > limit)
                {
                    return true;
                }
            }
            return false;
        }

        private static void ValidateShape(int shapeId, int teamIndex, TeamPresetRuleContext context, HashSet<int> seen,
            TeamPresetConflictResult result)
        {
            // Non-positive shape ids mean no shape is set and are skipped.
            if (shapeId <= 0)
            {
                return;
            }
            // Shape 100 never enters the seen set, so it can repeat across teams; a repeat of any
            // other id is Fatal.
            if (shapeId != 100 && !seen.Add(shapeId))
            {
                result.Add(Create(context, TeamPresetConflictCode.DuplicateShape, TeamPresetConflictSeverity.Fatal, teamIndex, 0, shapeId));
            }
            // Runs even after a duplicate is found, so one shape can yield both items.
            if (context.IsShapeAvailable != null && !context.IsShapeAvailable(shapeId))
            {
                result.Add(Create(context, TeamPresetConflictCode.MissingShape, TeamPresetConflictSeverity.Warning, teamIndex, 0, shapeId));
            }
        }

        /// <summary>
        /// Checks each filled slot for repeats, availability and eligibility, then checks
        /// skill-appointed units that were not placed in a slot.
        /// </summary>
        private static void ValidateUnits(TeamPresetSnapshot snapshot, int teamIndex, TeamPresetRuleContext context,
            HashSet<long> seenIids, HashSet<int> seenHeroUnitIds, TeamPresetConflictResult result)
        {
            DData slots = snapshot.Slots;
            if (slots == null)
            {
                return;
            }

            foreach (string key in slots.Keys)
            {
                long iid = slots.QueryLong(key, 0);
                if (iid <= 0)
                {
                    continue;
                }

                int slot = UnitSlotConfig.KEY(key);
                // Slot 10000 is skipped before its iid is recorded, so it is neither checked nor
                // counted as seen.
                if (slot == 10000)
                {
                    continue;
                }

                // Without a GetUnitKind delegate, every reference is treated as a Hero.
                TeamPresetUnitReferenceKind kind = context.GetUnitKind?.Invoke(iid) ?? TeamPresetUnitReferenceKind.Hero;
                // Recorded for both kinds, so a hero and a component that share one iid also
                // collide.
                bool duplicateIid = !seenIids.Add(iid);
                if (kind == TeamPresetUnitReferenceKind.Hero)
                {
                    int unitId = context.GetUnitId?.Invoke(iid) ?? 0;
                    // Catches the same hero placed twice under different iids; an unknown unit id
                    // of 0 is never tracked.
                    if (unitId > 0 && !seenHeroUnitIds.Add(unitId))
                    {
                        duplicateIid = true;
                    }
                }
                if (duplicateIid)
                {
                    TeamPresetConflictCode code = kind == TeamPresetUnitReferenceKind.Component
                        ? TeamPresetConflictCode.DuplicateComponent
                        : TeamPresetConflictCode.DuplicateHero;
                    result.Add(Create(context, code, TeamPresetConflictSeverity.Fatal, teamIndex, slot, iid));
                }
                // Eligibility is asked only of available heroes, so an unavailable hero gets a
                // Warning but never an eligibility item.
                if (context.IsUnitAvailable != null && !context.IsUnitAvailable(iid))
                {
                    TeamPresetConflictCode code = kind == TeamPresetUnitReferenceKind.Component
                        ? TeamPresetConflictCode.MissingComponent
                        : TeamPresetConflictCode.MissingHero;
                    result.Add(Create(context, code, TeamPresetConflictSeverity.Warning, teamIndex, slot, iid));
                }
                else if (kind == TeamPresetUnitReferenceKind.Hero && context.GetUnitEligibilityConflict != null)
                {
                    TeamPresetConflictCode eligibilityCode = context.GetUnitEligibilityConflict(iid);
                    if (eligibilityCode != TeamPresetConflictCode.None)
                    {
                        result.Add(Create(context, eligibilityCode, TeamPresetConflictSeverity.Fatal, teamIndex, slot, iid));
                    }
                }
            }

            DData skillAppoint = snapshot.SkillAppoint;
            // Runs only when availability can be checked, since availability is the only thing it
            // reports.
            if (skillAppoint != null && context.IsUnitAvailable != null)
            {
                foreach (string key in skillAppoint.Keys)
                {
                    long iid = skillAppoint.QueryLong(key, 0);
                    // Iids already seen in a slot of this team or an earlier one are skipped,
                    // because the slot loop has already handled them.
                    if (iid <= 0 || seenIids.Contains(iid) || context.IsUnitAvailable(iid))
                    {
                        continue;
                    }
                    // The key is used as the item's slot; a non-numeric key leaves it at 0.
                    int.TryParse(key, out int skill);
                    TeamPresetUnitReferenceKind skillKind = context.GetUnitKind?.Invoke(iid) ?? TeamPresetUnitReferenceKind.Hero;
                    result.Add(Create(context,
                        skillKind == TeamPresetUnitReferenceKind.Component ? TeamPresetConflictCode.MissingComponent : TeamPresetConflictCode.MissingHero,
                        TeamPresetConflictSeverity.Warning, teamIndex, skill, iid));
                }
            }
        }

        /// <summary>
        /// Shared by shape and collection skills. It reports the list index as the slot and the
        /// skill id as the reference.
        /// </summary>
        private static void ValidateIntSkills(List<int> skills, int teamIndex, TeamPresetRuleContext context,
            HashSet<int> seen, TeamPresetConflictCode duplicateCode, TeamPresetConflictCode missingCode,
            Func<int, bool> isAvailable, TeamPresetConflictResult result)
        {
            if (skills == null)
            {
                return;
            }

            for (int i = 0; i < skills.Count; i++)
            {
                int skillId = skills[i];
                if (skillId <= 0)
                {
                    continue;
                }
                // Duplicate and missing are checked independently, so one entry can yield both a
                // Fatal and a Warning.
                if (!seen.Add(skillId))
                {
                    result.Add(Create(context, duplicateCode, TeamPresetConflictSeverity.Fatal, teamIndex, i, skillId));
                }
                if (isAvailable != null && !isAvailable(skillId))
                {
                    result.Add(Create(context, missingCode, TeamPresetConflictSeverity.Warning, teamIndex, i, skillId));
                }
            }
        }

        /// <summary>
        /// Reports repeated or unavailable engram forges, using the cell's "s" value as the slot.
        /// </summary>
        private static void ValidateEngramForge(List<DData> layout, int teamIndex, TeamPresetRuleContext context,
            HashSet<long> seen, HashSet<int> seenClassIds, TeamPresetConflictResult result)
        {
            if (layout == null)
            {
                return;
            }

            for (int i = 0; i < layout.Count; i++)
            {
                DData cell = layout[i];
                long iid = TeamPresetSnapshot.GetEngramForgeSkillIid(cell);
                // Read before the iid check so it is ready for both items below; a null cell gives
                // 0.
                int skillSlot = cell?.QueryInt("s", 0) ?? 0;
                if (iid <= 0)
                {
                    continue;
                }
                int classId = context.GetEngramForgeClassId?.Invoke(iid) ?? 0;
                // A repeat of either the iid or a positive class id counts as a duplicate. When
                // the iid repeats, the || short-circuits and the class id is not added to its set.
                if (!seen.Add(iid) || (classId > 0 && !seenClassIds.Add(classId)))
                {
                    result.Add(Create(context, TeamPresetConflictCode.DuplicateEngramForge, TeamPresetConflictSeverity.Fatal, teamIndex, skillSlot, iid));
                }
                if (context.IsEngramForgeAvailable != null && !context.IsEngramForgeAvailable(iid))
                {
                    result.Add(Create(context, TeamPresetConflictCode.MissingEngramForge, TeamPresetConflictSeverity.Warning, teamIndex, skillSlot, iid));
                }
            }
        }

        /// <summary>
        /// referenceId is stored in UnitIid for every kind of item, including shape and skill ids.
        /// </summary>
        private static TeamPresetConflictItem Create(TeamPresetRuleContext context, TeamPresetConflictCode code,
            TeamPresetConflictSeverity severity, int teamIndex, int slot, long referenceId)
        {
            return new TeamPresetConflictItem
            {
                Code = code,
                Severity = severity,
                PresetId = context.PresetId,
                TeamIndex = teamIndex,
                Slot = slot,
                UnitIid = referenceId,
                TargetTeamType = context.TargetTeamType
            };
        }
    }
}
