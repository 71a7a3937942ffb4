/*
 * Builds, normalizes and inspects team preset snapshots. Capture copies live team and role state
 * into a TeamPresetSnapshot and passes it through Normalize, which clones every collection, fills
 * nulls with empty values, defaults Shape and orders the engram forge layout. BuildPreview and
 * RemoveUnitReferences also start from Normalize, so they work on copies of the caller's data. The
 * other public methods read lists of raw snapshot DData to count guard units, find teams without a
 * usable guard, or find unit iids. Reinforcement settings are kept as sorted, duplicate-free lists
 * of positive hero indexes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 编队梯队快照服务：负责快照的采集、归一化和引用检查。
    /// </summary>
    public static class TeamPresetSnapshotService
    {
        /// <summary>
        /// 从当前角色和队伍构建梯队快照。
        /// </summary>
        public static TeamPresetSnapshot Capture(Role role, TeamEns team, TeamType teamType)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            if (team == null)
            {
                throw new ArgumentNullException(nameof(team));
            }

            // Slots and SkillAppoint are deep-copied so later edits to the snapshot leave the live
            // team untouched; UnitIds records each slotted unit's config id from the role; a
            // missing Profile yields empty skill lists and a null EngramForgeInfo an empty layout.
            TeamPresetSnapshot result = new TeamPresetSnapshot
            {
                Slots = CloneData(team.Slots),
                UnitIds = CaptureUnitIds(role, team.Slots),
                Shape = team.Shape,
                SkillAppoint = CloneData(team.SkillAppoint),
                ReinforcementsSet = NormalizeReinforcementsSet(team.ExportReinforcementsSet()),
                ShapeSkills = CaptureSkillLayout(role.Profile?.SkillSlotsData, teamType),
                CollectionSkills = CaptureSkillLayout(role.Profile?.CollectionSkillsData, teamType),
                EngramForgeSkillLayout = CaptureEngramForgeLayout(role.EngramForgeInfo, teamType),
            };
            // Normalize gives captured snapshots the same defaults and layout order as stored
            // ones; it also clones everything a second time.
            return Normalize(result);
        }

        /// <summary>
        /// 归一化梯队快照，补齐缺省数据并对技能布局稳定排序。
        /// </summary>
        public static TeamPresetSnapshot Normalize(TeamPresetSnapshot source)
        {
            if (source == null)
            {
                source = new TeamPresetSnapshot();
            }

            // Each DData and known list type is copied, so the result shares none of them with
            // source; a Shape of 0 or less becomes 100, for example 0 gives 100 while 120 is kept.
            TeamPresetSnapshot snapshot = new TeamPresetSnapshot
            {
                Slots = CloneData(source.Slots) ?? new DData(),
                UnitIds = CloneData(source.UnitIds) ?? new DData(),
                Shape = source.Shape > 0 ? source.Shape : 100,
                SkillAppoint = CloneData(source.SkillAppoint) ?? new DData(),
                ReinforcementsSet = NormalizeReinforcementsSet(source.ReinforcementsSet),
                ShapeSkills = CloneIntList(source.ShapeSkills),
                CollectionSkills = CloneIntList(source.CollectionSkills),
                EngramForgeSkillLayout = CloneEngramForgeLayout(source.EngramForgeSkillLayout),
            };
            // Only the engram forge layout is reordered: by skill slot, then main before child,
            // then iid, so the same layout comes out in the same order however it was captured or
            // stored; ShapeSkills and CollectionSkills keep their order.
            snapshot.EngramForgeSkillLayout.Sort(CompareEngramForgeLayout);
            return snapshot;
        }

        /// <summary>
        /// 基于本地领域数据构建预设引用缺失预览。
        /// </summary>
        public static TeamPresetSnapshotPreview BuildPreview(
            TeamPresetSnapshot source,
            Func<long, bool> unitExists,
            Func<int, bool> shapeSkillExists,
            Func<int, bool> collectionSkillExists,
            Func<long, bool> engramForgeExists)
        {
            // The preview holds a normalized copy, so every list the checks below read is non-null
            // even when source or its fields are null.
            TeamPresetSnapshotPreview preview = new TeamPresetSnapshotPreview
            {
                Snapshot = Normalize(source),
            };

            // Each check is skipped when its predicate is null, leaving that missing list empty.
            CollectMissingUnits(preview, unitExists);
            CollectMissingSkills(preview.Snapshot.ShapeSkills, shapeSkillExists, preview.MissingShapeSkillIds);
            CollectMissingSkills(preview.Snapshot.CollectionSkills, collectionSkillExists, preview.MissingCollectionSkillIds);

            List<DData> layouts = preview.Snapshot.EngramForgeSkillLayout;
            for (int i = 0; i < layouts.Count; i++)
            {
                // Entries with an iid of 0 or less are ignored, as are all entries when
                // engramForgeExists is null.
                long iid = TeamPresetSnapshot.GetEngramForgeSkillIid(layouts[i]);
                if (iid > 0L && engramForgeExists != null && !engramForgeExists(iid))
                {
                    // AddUnique keeps first-seen order and drops repeats, so an iid used in two
                    // skill slots is reported once.
                    AddUnique(preview.MissingEngramForgeIids, iid);
                }
            }
            return preview;
        }

        /// <summary>
        /// 复制 DData 中的基础值、数值列表和嵌套 DData，避免快照修改污染原数据。
        /// </summary>
        public static DData CloneData(DData source)
        {
            // Null stays null here; Normalize turns it into an empty DData.
            if (source == null)
            {
                return null;
            }

            DData result = new DData(source.Count);
            foreach (KeyValuePair<string, object> entry in source)
            {
                // CloneValue copies DData, List<int>, List<long>, List<string>, HashSet<int> and
                // List<DData> values; any other value, such as a string or number, is stored as
                // the same object.
                result.Set(entry.Key, CloneValue(entry.Value));
            }
            return result;
        }

        /// <summary>
        /// 归一化援军设置，保证以去重排序的整数列表保存。
        /// </summary>
        public static DData NormalizeReinforcementsSet(DData source)
        {
            // The result is never null, so callers can store it directly.
            DData result = new DData();
            if (source == null)
            {
                return result;
            }

            foreach (KeyValuePair<string, object> entry in source)
            {
                // An entry is dropped when its value is not a sequence of ints or holds no
                // positive index; for example [3, 1, 3, 0] is stored as [1, 3].
                List<int> normalized = GetReinforcementHeroIndexes(entry.Value);
                if (normalized.Count > 0)
                {
                    result.Set(entry.Key, normalized);
                }
            }
            return result;
        }

        /// <summary>
        /// 提取援军设置中的英雄序号集合。
        /// </summary>
        public static List<int> GetReinforcementHeroIndexes(object value)
        {
            var result = new List<int>();
            // Any IEnumerable<int> is accepted, such as List<int>, HashSet<int> or int[]; a
            // List<long>, a boxed number or null yields an empty list.
            IEnumerable<int> values = value as IEnumerable<int>;
            if (values == null)
            {
                return result;
            }

            HashSet<int> unique = new HashSet<int>();
            foreach (int heroIndex in values)
            {
                // Indexes of 0 or less are discarded, and the set removes repeats.
                if (heroIndex > 0)
                {
                    unique.Add(heroIndex);
                }
            }

            result.AddRange(unique);
            // Sorting gives a fixed order regardless of the input's or the HashSet's order; [5, 2,
            // 5, -1] becomes [2, 5].
            result.Sort();
            return result;
        }

        /// <summary>
        /// 按 0001-0007 的英雄序号规则取得站位槽位。
        /// </summary>
        public static int GetHeroSlot(int heroIndex)
        {
            // Indexes 1 to 6 map to slots 101 to 106 (3 gives 103), index 7 maps to 201, and
            // anything else, including 0 and negatives, gives 0.
            int partnerCount = 6;
            if (heroIndex > 0 && heroIndex <= partnerCount)
            {
                return 101 + heroIndex - 1;
            }
            if (heroIndex == partnerCount + 1)
            {
                return 201;
            }
            return 0;
        }

        /// <summary>
        /// 填充本地可确认角色伙伴对应的固定配置 Id。
        /// </summary>
        public static void FillUnitIds(Role role, TeamPresetSnapshot snapshot)
        {
            // Does nothing without a role or slots; a null UnitIds is created first.
            if (role == null || snapshot?.Slots == null)
            {
                return;
            }
            if (snapshot.UnitIds == null)
            {
                snapshot.UnitIds = new DData();
            }

            // Only slots whose iid the role resolves to a unit with a positive UnitId are written;
            // existing UnitIds entries for other slots are left as they are.
            foreach (string key in snapshot.Slots.Keys)
            {
                UnitEns unit = role.GetUnit(snapshot.Slots.QueryLong(key));
                if (unit?.UnitId > 0)
                {
                    snapshot.UnitIds.SetInt(key, unit.UnitId);
                }
            }
        }

        /// <summary>
        /// 统计梯队快照中本地可确认的非援军守护伙伴数量。
        /// </summary>
        public static int CountFormationHeroes(Role role, IList<DData> snapshots)
        {
            if (role == null || snapshots == null)
            {
                return 0;
            }

            int count = 0;
            for (int i = 0; i < snapshots.Count; i++)
            {
                // The raw DData is wrapped without Normalize, so Slots can be null and is then
                // skipped.
                DData slots = new TeamPresetSnapshot(snapshots[i]).Slots;
                if (slots == null)
                {
                    continue;
                }

                foreach (string key in slots.Keys)
                {
                    int slot = UnitSlotConfig.KEY(key);
                    // Reinforcement slots are excluded; UnitSlotConfig.KEY turns the key into a
                    // slot number.
                    if (UnitSlotConfigCategory.Instance.IsReinforcements(slot))
                    {
                        continue;
                    }

                    UnitEns unit = role.GetUnit(slots.QueryLong(key));
                    // Counts guard units whether or not they can currently take the field, summed
                    // over all snapshots, so a unit placed in two snapshots counts twice; slots
                    // whose iid the role cannot resolve add nothing.
                    if (unit?.Config()?.UnitType == UnitType.Guard)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 判断梯队快照中是否存在没有可上阵守护伙伴的梯队。
        /// </summary>
        public static bool HasEmptyFormationGuardTeam(Role role, IList<DData> snapshots)
        {
            // A null role, a null list or an empty list is treated as having an empty team.
            if (role == null || snapshots == null || snapshots.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < snapshots.Count; i++)
            {
                DData slots = new TeamPresetSnapshot(snapshots[i]).Slots;
                bool hasAvailableUnit = false;
                if (slots != null)
                {
                    foreach (string key in slots.Keys)
                    {
                        int slot = UnitSlotConfig.KEY(key);
                        if (UnitSlotConfigCategory.Instance.IsReinforcements(slot))
                        {
                            continue;
                        }
                        UnitEns unit = role.GetUnit(slots.QueryLong(key));
                        // A snapshot passes as soon as one non-reinforcement slot holds a guard
                        // unit whose CanTakeOn returns true; a snapshot with null slots never
                        // passes.
                        if (unit?.Config()?.UnitType == UnitType.Guard && unit.CanTakeOn())
                        {
                            hasAvailableUnit = true;
                            break;
                        }
                    }
                }
                if (!hasAvailableUnit)
                {
                    // Stops at the first failing snapshot; false means every snapshot had at least
                    // one usable guard.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断梯队快照是否引用了传入的伙伴 Iid 集合。
        /// </summary>
        public static bool ContainsUnitReference(IList<DData> snapshots, ISet<long> unitIids)
        {
            // An empty iid set can match nothing, so it returns false without scanning.
            if (snapshots == null || unitIids == null || unitIids.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < snapshots.Count; i++)
            {
                TeamPresetSnapshot snapshot = new TeamPresetSnapshot(snapshots[i]);
                // Slots and SkillAppoint values are read as iids; ReinforcementsSet holds hero
                // index lists rather than iids and is not checked.
                if (ContainsUnitReference(snapshot.Slots, unitIids) ||
                    ContainsUnitReference(snapshot.SkillAppoint, unitIids))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 移除梯队中的伙伴引用。
        /// </summary>
        public static List<DData> RemoveUnitReferences(IList<DData> snapshots,
                                                       ISet<long> unitIids,
                                                       out bool changed,
                                                       Func<long, int> unitIdResolver = null)
        {
            // The out parameter must be set on every path, including the early return for a null
            // list.
            changed = false;
            List<DData> results = new List<DData>();
            if (snapshots == null)
            {
                return results;
            }

            for (int i = 0; i < snapshots.Count; i++)
            {
                // A normalized copy keeps the caller's DData unchanged and guarantees non-null
                // Slots, UnitIds, SkillAppoint and ReinforcementsSet.
                TeamPresetSnapshot snapshot = Normalize(new TeamPresetSnapshot(snapshots[i]));
                HashSet<int> removedSlots = new HashSet<int>();
                foreach (string key in snapshot.Slots.Keys)
                {
                    if (!unitIids.Contains(snapshot.Slots.QueryLong(key)))
                    {
                        continue;
                    }

                    long unitIid = snapshot.Slots.QueryLong(key);
                    // The removed unit's config id is kept in UnitIds, filled through
                    // unitIdResolver when missing, so the slot still records which unit it held
                    // after its iid is cleared.
                    int unitId = snapshot.UnitIds.QueryInt(key);
                    if (unitId <= 0 && unitIdResolver != null)
                    {
                        unitId = unitIdResolver(unitIid);
                        if (unitId > 0)
                        {
                            snapshot.UnitIds.SetInt(key, unitId);
                        }
                    }

                    int slot = UnitSlotConfig.KEY(key);
                    if (slot > 0)
                    {
                        removedSlots.Add(slot);
                    }

                    // The slot key stays with iid 0 rather than being removed, so the slot and its
                    // UnitIds entry remain in the snapshot.
                    snapshot.Slots.SetLong(key, 0L);
                    changed = true;
                }

                // SkillAppoint entries pointing at a removed unit are deleted outright, unlike
                // slots.
                changed |= RemoveUnitValues(snapshot.SkillAppoint, unitIids);
                // Uses the positive slot numbers emptied above, so reinforcement settings tied to
                // those slots are cleaned in the same pass.
                changed |= RemoveReinforcementReferences(snapshot.ReinforcementsSet, removedSlots);
                // Every snapshot is returned, changed or not, in input order.
                results.Add(snapshot.Data);
            }
            return results;
        }

        private static bool ContainsUnitReference(DData data, ISet<long> unitIids)
        {
            if (data == null)
            {
                return false;
            }

            foreach (string key in data.Keys)
            {
                if (unitIids.Contains(data.QueryLong(key)))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool RemoveUnitValues(DData data, ISet<long> unitIids)
        {
            if (data == null)
            {
                return false;
            }

            // Keys are collected first and removed after the loop, so the DData is not changed
            // while it is enumerated.
            List<string> removeKeys = new List<string>();
            foreach (string key in data.Keys)
            {
                if (unitIids.Contains(data.QueryLong(key)))
                {
                    removeKeys.Add(key);
                }
            }

            for (int i = 0; i < removeKeys.Count; i++)
            {
                data.Remove(removeKeys[i]);
            }
            return removeKeys.Count > 0;
        }

        private static bool RemoveReinforcementReferences(DData data, ISet<int> removedSlots)
        {
            if (data == null || removedSlots == null || removedSlots.Count == 0)
            {
                return false;
            }

            bool changed = false;
            HashSet<int> removedHeroIndexes = new HashSet<int>();
            // Each removed slot becomes a hero index through UnitSlotConfigCategory; slots without
            // a positive index add nothing here.
            foreach (int slot in removedSlots)
            {
                int heroIndex = UnitSlotConfigCategory.Instance.GetHeroIndex(slot);
                if (heroIndex > 0)
                {
                    removedHeroIndexes.Add(heroIndex);
                }
            }

            List<string> keys = new List<string>(data.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                // A key that is not an integer becomes 0, which never matches, since only positive
                // slots were collected.
                int slot = int.TryParse(key, out int parsedSlot) ? parsedSlot : 0;
                // A setting stored under a removed slot is dropped whole.
                if (removedSlots.Contains(slot))
                {
                    data.Remove(key);
                    changed = true;
                    continue;
                }

                // Otherwise the removed hero indexes are taken out of the list; if a removed slot
                // maps to index 2, [1, 2, 4] becomes [1, 4] and [2] removes the key.
                List<int> current = GetReinforcementHeroIndexes(data.Query(key));
                List<int> filtered = new List<int>(current);
                filtered.RemoveAll(removedHeroIndexes.Contains);
                // An unchanged list is left as stored and does not set changed.
                if (filtered.Count == current.Count)
                {
                    continue;
                }
                if (filtered.Count == 0)
                {
                    data.Remove(key);
                }
                else
                {
                    data.Set(key, filtered);
                }
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Same lookup as FillUnitIds but into a new DData; a null role or null slots give an empty
        /// result.
        /// </summary>
        private static DData CaptureUnitIds(Role role, DData slots)
        {
            DData result = new DData();
            if (role == null || slots == null)
            {
                return result;
            }

            foreach (string key in slots.Keys)
            {
                UnitEns unit = role.GetUnit(slots.QueryLong(key));
                if (unit?.UnitId > 0)
                {
                    result.SetInt(key, unit.UnitId);
                }
            }
            return result;
        }

        private static List<int> CaptureSkillLayout(DData source, TeamType teamType)
        {
            // Team types for which IsMultiSkillMutex is false all read the Attack layout.
            if (!TeamConfig.IsMultiSkillMutex(teamType))
            {
                teamType = TeamType.Attack;
            }

            // Layouts are keyed by the team type's integer value as a string, and the list found
            // is copied.
            return source == null
                ? new List<int>()
                : CloneIntList(source.QueryIntList(((int)teamType).ToString(), false));
        }

        private static List<DData> CaptureEngramForgeLayout(EngramForgeInfo info, TeamType teamType)
        {
            var result = new List<DData>();
            if (info == null)
            {
                return result;
            }

            teamType = EngramForgeInfoExtension.NormalizeEquipTeamType(teamType);
            // Skill slots 1 to 4 are scanned; each can add a main entry and then a child entry,
            // and an iid of 0 or less adds nothing, so the list holds 0 to 8 entries.
            for (int skillSlot = 1; skillSlot <= 4; skillSlot++)
            {
                long equipIid = info.GetEquipIid(teamType, skillSlot);
                if (equipIid > 0L)
                {
                    result.Add(TeamPresetSnapshot.CreateEngramForgeSkill(equipIid, skillSlot, false));
                }

                long childIid = info.GetEquipChildIid(teamType, skillSlot);
                if (childIid > 0L)
                {
                    result.Add(TeamPresetSnapshot.CreateEngramForgeSkill(childIid, skillSlot, true));
                }
            }
            return result;
        }

        private static List<int> CloneIntList(List<int> source)
        {
            return source == null ? new List<int>() : new List<int>(source);
        }

        private static List<DData> CloneEngramForgeLayout(List<DData> source)
        {
            List<DData> result = new List<DData>();
            if (source == null)
            {
                return result;
            }

            for (int i = 0; i < source.Count; i++)
            {
                result.Add(CloneData(source[i]));
            }
            return result;
        }

        private static object CloneValue(object value)
        {
            if (value is DData nested)
            {
                return CloneData(nested);
            }
            if (value is List<int> intList)
            {
                return new List<int>(intList);
            }
            if (value is List<long> longList)
            {
                return new List<long>(longList);
            }
            if (value is List<string> stringList)
            {
                return new List<string>(stringList);
            }
            if (value is HashSet<int> intSet)
            {
                return new HashSet<int>(intSet);
            }
            // A List<DData> is treated as an engram forge layout and each element is cloned.
            if (value is List<DData> engramForgeList)
            {
                return CloneEngramForgeLayout(engramForgeList);
            }
            return value;
        }

        private static int CompareEngramForgeLayout(DData left, DData right)
        {
            // Orders by skill slot, then by the child flag with false first, then by iid; for
            // example (slot 1, child, iid 5), (slot 2, main, iid 3) and (slot 1, main, iid 9) sort
            // as slot 1 main 9, slot 1 child 5, slot 2 main 3.
            int skillSlot = TeamPresetSnapshot.GetEngramForgeSkillSlot(left).CompareTo(TeamPresetSnapshot.GetEngramForgeSkillSlot(right));
            if (skillSlot != 0)
            {
                return skillSlot;
            }
            int child = TeamPresetSnapshot.IsEngramForgeChildSkill(left).CompareTo(TeamPresetSnapshot.IsEngramForgeChildSkill(right));
            if (child != 0)
            {
                return child;
            }
            return TeamPresetSnapshot.GetEngramForgeSkillIid(left)
                .CompareTo(TeamPresetSnapshot.GetEngramForgeSkillIid(right));
        }

        private static void CollectMissingUnits(TeamPresetSnapshotPreview preview, Func<long, bool> exists)
        {
            if (exists == null)
            {
                return;
            }

            foreach (string key in preview.Snapshot.Slots.Keys)
            {
                long iid = preview.Snapshot.Slots.QueryLong(key);
                if (iid > 0L && !exists(iid))
                {
                    AddUnique(preview.MissingUnitIids, iid);
                }
            }

            DData appoint = preview.Snapshot.SkillAppoint;
            if (appoint == null)
            {
                return;
            }

            // Skill appointments use the same predicate, so a missing unit found both in a slot
            // and in an appointment appears once.
            foreach (string key in appoint.Keys)
            {
                long iid = appoint.QueryLong(key);
                if (iid > 0L && !exists(iid))
                {
                    AddUnique(preview.MissingUnitIids, iid);
                }
            }
        }

        private static void CollectMissingSkills(List<int> skills, Func<int, bool> exists, List<int> result)
        {
            if (exists == null)
            {
                return;
            }

            // Skill ids of 0 or less are ignored.
            for (int i = 0; i < skills.Count; i++)
            {
                int skillId = skills[i];
                if (skillId > 0 && !exists(skillId))
                {
                    AddUnique(result, skillId);
                }
            }
        }

        private static void AddUnique<T>(List<T> result, T value)
        {
            // A linear Contains check keeps the list free of repeats while preserving insertion
            // order.
            if (!result.Contains(value))
            {
                result.Add(value);
            }
        }
    }
}
