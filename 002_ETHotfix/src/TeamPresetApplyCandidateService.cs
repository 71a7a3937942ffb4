/*
 * Builds a new TeamPresetSnapshot from a source snapshot, removing each reference that fails its
 * availability predicate. Rejected slot and skill-appoint entries are dropped, a rejected shape
 * becomes 0, rejected skill ids are zeroed in place, and rejected engram entries are skipped. A
 * null predicate lets everything through, and a null source is treated as an empty snapshot, so
 * Build never returns null. The filters build new containers instead of editing the source's.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 按即将生效的库存过滤整套预设，避免部分槽位应用而部分槽位清空。
    /// </summary>
    public static class TeamPresetApplyCandidateService
    {
        public static TeamPresetSnapshot Build(
            TeamPresetSnapshot source,
            Func<long, bool> unitAvailable,
            Func<int, bool> shapeAvailable,
            Func<int, bool> shapeSkillAvailable,
            Func<int, bool> collectionSkillAvailable,
            Func<long, bool> engramForgeAvailable)
        {
            if (source == null)
            {
                source = new TeamPresetSnapshot();
            }

            // UnitIds is copied without filtering, and ReinforcementsSet is only normalized. A
            // Shape of 0 or below is kept as it is, because it is tested only when positive.
            return new TeamPresetSnapshot
            {
                Slots = FilterData(source.Slots, unitAvailable),
                UnitIds = TeamPresetSnapshotService.CloneData(source.UnitIds) ?? new DData(),
                Shape = source.Shape > 0
                    && shapeAvailable != null
                    && !shapeAvailable(source.Shape)
                        ? 0
                        : source.Shape,
                SkillAppoint = FilterData(source.SkillAppoint, unitAvailable),
                ReinforcementsSet = TeamPresetSnapshotService.NormalizeReinforcementsSet(
                    source.ReinforcementsSet),
                ShapeSkills = FilterSkills(source.ShapeSkills, shapeSkillAvailable),
                CollectionSkills = FilterSkills(
                    source.CollectionSkills,
                    collectionSkillAvailable),
                EngramForgeSkillLayout = FilterEngrams(
                    source.EngramForgeSkillLayout,
                    engramForgeAvailable),
            };
        }

        /// <summary>
        /// Keys are kept, so slot names survive. An entry whose id is 0 or below is dropped even
        /// when the predicate is null.
        /// </summary>
        private static DData FilterData(DData source, Func<long, bool> available)
        {
            DData result = new DData();
            if (source == null)
            {
                return result;
            }

            foreach (string key in source.Keys)
            {
                long iid = source.QueryLong(key);
                if (iid > 0 && (available == null || available(iid)))
                {
                    result.SetLong(key, iid);
                }
            }

            return result;
        }

        /// <summary>
        /// Rejected skills become 0 instead of being removed, so the list length and the meaning of
        /// each index stay the same. Ids of 0 or below are left untouched.
        /// </summary>
        private static List<int> FilterSkills(List<int> source, Func<int, bool> available)
        {
            List<int> result = source == null
                ? new List<int>()
                : new List<int>(source);
            if (available == null)
            {
                return result;
            }

            for (int i = 0; i < result.Count; ++i)
            {
                if (result[i] > 0 && !available(result[i]))
                {
                    result[i] = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Rejected entries are removed outright, so later indices shift. An entry is dropped when
        /// it has no positive engram iid, when its "s" skill id is 0, or when the predicate rejects
        /// it. Each kept entry is rebuilt from only its iid and skill id.
        /// </summary>
        private static List<DData> FilterEngrams(List<DData> source, Func<long, bool> available)
        {
            List<DData> result = new List<DData>();
            if (source == null)
            {
                return result;
            }

            for (int i = 0; i < source.Count; ++i)
            {
                long engramIid = TeamPresetSnapshot.GetEngramForgeSkillIid(source[i]);
                int skillId = source[i]?.QueryInt(
                    "s",
                    0)
                    ?? 0;
                if (engramIid <= 0
                    || skillId == 0
                    || available != null && !available(engramIid))
                {
                    continue;
                }

                result.Add(
                    TeamPresetSnapshot.CreateEngramForgeSkill(
                        engramIid,
                        skillId));
            }

            return result;
        }
    }
}
