/*
 * Fills empty preset slots with greedy picks from a ranked candidate list. Fill collects target
 * slots that have no positive existing unit and sorts them by slot number. It drops unusable or
 * already occupied candidates and sorts the rest best-first with CompareCandidate. It then walks
 * the slots in order and takes the first candidate that is unused, not a repeat of a unique
 * config, of a kind the slot allows and of the wanted role. Each pick goes into the shared used
 * sets, so no later slot can take it. The result holds slot-to-iid assignments plus a warning when
 * no slot is empty or an error when the fill is partial.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 只填空位；替代或战友都按玩法配置明确给入候选集合。
    /// </summary>
    public sealed class TeamPresetAutoFillCandidate
    {
        /// <summary>
        /// Only candidates with an Iid above 0 are considered. Iid is also the final tie-breaker in
        /// CompareCandidate.
        /// </summary>
        public long Iid { get; set; }
        public int ConfigId { get; set; }
        public int Star { get; set; }
        public int Level { get; set; }
        /// <summary>
        /// Used as a tie-breaker only, after Star, Level and IsLimited.
        /// </summary>
        public int ForcePriority { get; set; }
        public bool IsLimited { get; set; }
        /// <summary>
        /// While true, at most one unit per ConfigId can be placed, counting existing and occupied
        /// ones. Set it to false to allow several units of the same config.
        /// </summary>
        public bool IsConfigUnique { get; set; } = true;
        /// <summary>
        /// Candidates with this false are removed in GetCandidates and never picked.
        /// </summary>
        public bool IsAvailable { get; set; } = true;
        public bool IsRuleAllowed { get; set; } = true;
        public TeamPresetAutoFillRole Role { get; set; }
        public TeamPresetAutoFillUnitKind UnitKind { get; set; }
    }

    public sealed class TeamPresetAutoFillSlot
    {
        /// <summary>
        /// Key into ExistingUnits and Assignments; empty slots are filled in ascending order of
        /// this number.
        /// </summary>
        public int Slot { get; set; }
        /// <summary>
        /// Any lets Fill choose a preferred role for hero-type slots and fall back to any role. A
        /// fixed role is the only role the slot accepts.
        /// </summary>
        public TeamPresetAutoFillRole AllowedRole { get; set; }
        public TeamPresetAutoFillUnitKind AllowedUnitKind { get; set; }
    }

    public sealed class TeamPresetAutoFillRequest
    {
        public List<TeamPresetAutoFillSlot> TargetSlots { get; set; }
            = new List<TeamPresetAutoFillSlot>();
        /// <summary>
        /// Maps slot to unit iid; a positive iid marks the slot as filled and the unit as used.
        /// Fill reads this, TargetSlots, ExistingConfigIds and Candidates without null checks, so
        /// they must be non-null.
        /// </summary>
        public Dictionary<int, long> ExistingUnits { get; set; }
            = new Dictionary<int, long>();
        /// <summary>
        /// Positive config ids here block unique candidates of the same config.
        /// </summary>
        public Dictionary<int, int> ExistingConfigIds { get; set; }
            = new Dictionary<int, int>();
        /// <summary>
        /// Consulted only to see whether a Support or a Vanguard is already on the team.
        /// </summary>
        public Dictionary<int, TeamPresetAutoFillRole> ExistingRoles { get; set; }
            = new Dictionary<int, TeamPresetAutoFillRole>();
        /// <summary>
        /// Iids in use elsewhere; they are filtered out of the candidates and also seeded into the
        /// used set.
        /// </summary>
        public HashSet<long> OccupiedIids { get; set; }
            = new HashSet<long>();
        public HashSet<int> OccupiedConfigIds { get; set; }
            = new HashSet<int>();
        public List<TeamPresetAutoFillCandidate> Candidates { get; set; }
            = new List<TeamPresetAutoFillCandidate>();
        /// <summary>
        /// When true, empty Any-role hero slots first try to add a missing Support, then a missing
        /// Vanguard, then Output.
        /// </summary>
        public bool PreferDefaultRoles { get; set; } = true;
    }

    public sealed class TeamPresetAutoFillResult
    {
        /// <summary>
        /// Holds only the slots that were filled; a slot absent from it stayed empty.
        /// </summary>
        public Dictionary<int, long> Assignments { get; }
            = new Dictionary<int, long>();
        public TeamPresetConflictResult Conflicts { get; }
            = new TeamPresetConflictResult();
    }

    public static class TeamPresetAutoFillService
    {
        public static TeamPresetAutoFillResult Fill(TeamPresetAutoFillRequest request)
        {
            var result = new TeamPresetAutoFillResult();
            // A null request returns an empty result with no conflicts.
            if (request == null)
            {
                return result;
            }

            var emptySlots = GetEmptySlots(request);
            // Having nothing to fill is reported as a warning, not an error.
            if (emptySlots.Count == 0)
            {
                result.Conflicts.Add(new TeamPresetConflictItem
                {
                    Code = TeamPresetConflictCode.AutoFillNoEmptySlot,
                    Severity = TeamPresetConflictSeverity.Warning,
                });
                return result;
            }

            var candidates = GetCandidates(request);
            // used starts as the occupied iids plus every positive iid already placed in the
            // preset.
            var used = new HashSet<long>(request.OccupiedIids ?? new HashSet<long>());
            foreach (long iid in request.ExistingUnits.Values)
            {
                if (iid > 0)
                {
                    used.Add(iid);
                }
            }

            var usedConfigIds = new HashSet<int>(
                request.OccupiedConfigIds ?? new HashSet<int>());
            foreach (int configId in request.ExistingConfigIds.Values)
            {
                if (configId > 0)
                {
                    usedConfigIds.Add(configId);
                }
            }

            // Each flag is set only when the team lacks that role, and it turns off once a slot
            // takes the role. So at most one new Support and one new Vanguard are preferred.
            bool needsGuard = request.PreferDefaultRoles
                && !ContainsExistingRole(request, TeamPresetAutoFillRole.Support);
            bool needsOutput = request.PreferDefaultRoles
                && !ContainsExistingRole(request, TeamPresetAutoFillRole.Vanguard);

            for (int i = 0; i < emptySlots.Count; ++i)
            {
                var slot = emptySlots[i];
                var preferredRole = slot.AllowedRole;
                if (preferredRole == TeamPresetAutoFillRole.Any
                    && IsHeroSlot(slot))
                {
                    // The role is preferred only when HasCandidate finds a pick for it right now.
                    // For example, with two empty Any hero slots, a team lacking both roles, and a
                    // Support and a Vanguard available, the first slot gets the Support, the
                    // second gets the Vanguard, and any later slot aims for Output.
                    if (needsGuard
                        && HasCandidate(
                            candidates,
                            used,
                            usedConfigIds,
                            slot,
                            TeamPresetAutoFillRole.Support))
                    {
                        preferredRole = TeamPresetAutoFillRole.Support;
                        needsGuard = false;
                    }
                    else if (needsOutput
                             && HasCandidate(
                                 candidates,
                                 used,
                                 usedConfigIds,
                                 slot,
                                 TeamPresetAutoFillRole.Vanguard))
                    {
                        preferredRole = TeamPresetAutoFillRole.Vanguard;
                        needsOutput = false;
                    }
                    else
                    {
                        preferredRole = TeamPresetAutoFillRole.Output;
                    }
                }

                var picked = Select(
                    candidates,
                    used,
                    usedConfigIds,
                    slot,
                    preferredRole);
                // Only Any-role slots fall back to any role. A slot with a fixed role stays empty
                // when nothing of that role fits.
                if (picked == null
                    && slot.AllowedRole == TeamPresetAutoFillRole.Any)
                {
                    picked = Select(
                        candidates,
                        used,
                        usedConfigIds,
                        slot,
                        TeamPresetAutoFillRole.Any);
                }

                if (picked == null)
                {
                    continue;
                }

                result.Assignments[slot.Slot] = picked.Iid;
                used.Add(picked.Iid);
                // Non-unique picks leave the config free for other slots.
                if (picked.IsConfigUnique)
                {
                    usedConfigIds.Add(picked.ConfigId);
                }
            }

            // Any slot left unfilled makes the whole result carry a partial-fill error.
            if (result.Assignments.Count < emptySlots.Count)
            {
                result.Conflicts.Add(new TeamPresetConflictItem
                {
                    Code = TeamPresetConflictCode.AutoFillPartial,
                    Severity = TeamPresetConflictSeverity.Error,
                });
            }

            result.Conflicts.Sort();
            return result;
        }

        private static List<TeamPresetAutoFillSlot> GetEmptySlots(
            TeamPresetAutoFillRequest request)
        {
            var result = new List<TeamPresetAutoFillSlot>();
            for (int i = 0; i < request.TargetSlots.Count; ++i)
            {
                var slot = request.TargetSlots[i];
                // A slot counts as empty when it is missing from ExistingUnits or its iid is 0 or
                // below. Null slot entries are skipped.
                if (slot == null
                    || request.ExistingUnits.TryGetValue(slot.Slot, out long iid)
                       && iid > 0)
                {
                    continue;
                }

                result.Add(slot);
            }

            // Sorting makes the fill order follow slot numbers, whatever order TargetSlots arrived
            // in.
            result.Sort((left, right) => left.Slot.CompareTo(right.Slot));
            return result;
        }

        private static List<TeamPresetAutoFillCandidate> GetCandidates(
            TeamPresetAutoFillRequest request)
        {
            var result = new List<TeamPresetAutoFillCandidate>();
            for (int i = 0; i < request.Candidates.Count; ++i)
            {
                var candidate = request.Candidates[i];
                // Only OccupiedIids and OccupiedConfigIds are checked here. Units already in the
                // preset are excluded later, through the used sets in Select.
                if (candidate != null
                    && candidate.Iid > 0
                    && candidate.IsAvailable
                    && candidate.IsRuleAllowed
                    && (request.OccupiedIids == null
                        || !request.OccupiedIids.Contains(candidate.Iid))
                    && (!candidate.IsConfigUnique
                        || request.OccupiedConfigIds == null
                        || !request.OccupiedConfigIds.Contains(
                            candidate.ConfigId)))
                {
                    result.Add(candidate);
                }
            }

            result.Sort(CompareCandidate);
            return result;
        }

        private static bool ContainsExistingRole(
            TeamPresetAutoFillRequest request,
            TeamPresetAutoFillRole role)
        {
            // A null ExistingRoles counts as no roles, so both default roles are sought.
            if (request.ExistingRoles == null)
            {
                return false;
            }

            foreach (var existing in request.ExistingRoles.Values)
            {
                if (existing == role)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool HasCandidate(
            List<TeamPresetAutoFillCandidate> candidates,
            HashSet<long> used,
            HashSet<int> usedConfigIds,
            TeamPresetAutoFillSlot slot,
            TeamPresetAutoFillRole role)
        {
            // Runs the same test as Select against the current used sets, so a role is preferred
            // only when a real pick for it exists.
            return Select(candidates, used, usedConfigIds, slot, role) != null;
        }

        private static TeamPresetAutoFillCandidate Select(
            List<TeamPresetAutoFillCandidate> candidates,
            HashSet<long> used,
            HashSet<int> usedConfigIds,
            TeamPresetAutoFillSlot slot,
            TeamPresetAutoFillRole role)
        {
            // The list is sorted best-first, so the first candidate that passes is the best one
            // still available. A role of Any matches a candidate of any role.
            for (int i = 0; i < candidates.Count; ++i)
            {
                var candidate = candidates[i];
                if (used.Contains(candidate.Iid)
                    || candidate.IsConfigUnique
                       && usedConfigIds.Contains(candidate.ConfigId)
                    || !IsUnitKindAllowed(
                        slot.AllowedUnitKind,
                        candidate.UnitKind)
                    || role != TeamPresetAutoFillRole.Any
                    && candidate.Role != role)
                {
                    continue;
                }

                return candidate;
            }

            return null;
        }

        private static bool IsUnitKindAllowed(
            TeamPresetAutoFillUnitKind allowed,
            TeamPresetAutoFillUnitKind candidate)
        {
            // An Any slot takes every kind. Hero and Reinforcement slots take Guard or Charger
            // candidates, and every other kind needs an exact match.
            if (allowed == TeamPresetAutoFillUnitKind.Any)
            {
                return true;
            }

            if (allowed == TeamPresetAutoFillUnitKind.Hero)
            {
                return candidate == TeamPresetAutoFillUnitKind.Guard
                    || candidate == TeamPresetAutoFillUnitKind.Charger;
            }

            if (allowed == TeamPresetAutoFillUnitKind.Reinforcement)
            {
                return candidate == TeamPresetAutoFillUnitKind.Guard
                    || candidate == TeamPresetAutoFillUnitKind.Charger;
            }

            return allowed == candidate;
        }

        private static bool IsHeroSlot(TeamPresetAutoFillSlot slot)
        {
            // Only these slot kinds get the default-role preference in Fill.
            return slot.AllowedUnitKind == TeamPresetAutoFillUnitKind.Hero
                || slot.AllowedUnitKind == TeamPresetAutoFillUnitKind.Guard
                || slot.AllowedUnitKind == TeamPresetAutoFillUnitKind.Charger;
        }

        private static int CompareCandidate(
            TeamPresetAutoFillCandidate left,
            TeamPresetAutoFillCandidate right)
        {
            // The order is descending by Star, then Level, then limited before unlimited, then
            // ForcePriority, then ConfigId, and finally Iid. For example, two 5-star level 60
            // units are ordered with the limited one first. The final Iid comparison gives
            // distinct iids a fixed order.
            int score = right.Star.CompareTo(left.Star);
            if (score != 0)
            {
                return score;
            }

            score = right.Level.CompareTo(left.Level);
            if (score != 0)
            {
                return score;
            }

            score = right.IsLimited.CompareTo(left.IsLimited);
            if (score != 0)
            {
                return score;
            }

            score = right.ForcePriority.CompareTo(left.ForcePriority);
            if (score != 0)
            {
                return score;
            }

            score = right.ConfigId.CompareTo(left.ConfigId);
            return score != 0 ? score : right.Iid.CompareTo(left.Iid);
        }
    }
}
