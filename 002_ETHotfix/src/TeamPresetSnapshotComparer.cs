/*
 * Decides whether two preset snapshot lists hold the same team setup by comparing teams pairwise
 * by index and each team field by field. Slot maps, skill lists and engram layouts treat null and
 * empty alike. Skill lists compare in order, while reinforcement hero indexes compare as sets and
 * engram layouts compare as sorted slot:iid keys, so reordering those two does not count as a
 * change.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class TeamPresetSnapshotComparer
    {
        /// <summary>
        /// Team order matters: the same teams in a different order are not equivalent. Two null
        /// lists are equal through ReferenceEquals.
        /// </summary>
        public static bool AreEquivalent(IList<DData> left, IList<DData> right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (left == null || right == null || left.Count != right.Count)
            {
                return false;
            }

            for (int i = 0; i < left.Count; i++)
            {
                if (!AreEquivalent(new TeamPresetSnapshot(left[i]), new TeamPresetSnapshot(right[i])))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool AreEquivalent(TeamPresetSnapshot left, TeamPresetSnapshot right)
        {
            if (left == null || right == null)
            {
                return ReferenceEquals(left, right);
            }
            return left.Shape == right.Shape &&
                   LongDataEquals(left.Slots, right.Slots) &&
                   LongDataEquals(left.SkillAppoint, right.SkillAppoint) &&
                   ReinforcementsEquals(left.ReinforcementsSet, right.ReinforcementsSet) &&
                   IntListEquals(left.ShapeSkills, right.ShapeSkills) &&
                   IntListEquals(left.CollectionSkills, right.CollectionSkills) &&
                   EngramsEqual(left.EngramForgeSkillLayout, right.EngramForgeSkillLayout);
        }

        private static bool LongDataEquals(DData left, DData right)
        {
            // Equal counts, plus every left key present in right with the same long value, mean
            // the two maps match; absent values read as 0.
            if ((left?.Count ?? 0) != (right?.Count ?? 0))
            {
                return false;
            }
            if (left == null)
            {
                return true;
            }
            foreach (string key in left.Keys)
            {
                if (right == null || !right.ContainsKey(key) || left.QueryLong(key, 0) != right.QueryLong(key, 0))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool ReinforcementsEquals(DData left, DData right)
        {
            if ((left?.Count ?? 0) != (right?.Count ?? 0))
            {
                return false;
            }
            if (left == null)
            {
                return true;
            }

            foreach (string key in left.Keys)
            {
                if (right == null || !right.ContainsKey(key))
                {
                    return false;
                }
                // Compared as sets, so order and repeats are ignored: [1,2,2] and [2,1] are equal.
                List<int> leftIndexes = TeamPresetSnapshotService.GetReinforcementHeroIndexes(left.Query(key));
                List<int> rightIndexes = TeamPresetSnapshotService.GetReinforcementHeroIndexes(right.Query(key));
                HashSet<int> leftSet = new HashSet<int>(leftIndexes);
                if (!leftSet.SetEquals(rightIndexes))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Order-sensitive: [3,5] and [5,3] differ. Null equals an empty list.
        /// </summary>
        private static bool IntListEquals(List<int> left, List<int> right)
        {
            int leftCount = left?.Count ?? 0;
            int rightCount = right?.Count ?? 0;
            if (leftCount != rightCount)
            {
                return false;
            }
            for (int i = 0; i < leftCount; i++)
            {
                if (left[i] != right[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Order-insensitive: each cell becomes a "slot:iid" string and both sorted lists are
        /// compared. Example: cells (s 1, iid 7) and (s 2, iid 9) match the same two cells in
        /// reverse order. The count check first keeps the index loop in range.
        /// </summary>
        private static bool EngramsEqual(List<DData> left, List<DData> right)
        {
            int count = left?.Count ?? 0;
            if (count != (right?.Count ?? 0))
            {
                return false;
            }

            List<string> leftKeys = EngramKeys(left);
            List<string> rightKeys = EngramKeys(right);
            leftKeys.Sort();
            rightKeys.Sort();
            for (int i = 0; i < leftKeys.Count; i++)
            {
                if (leftKeys[i] != rightKeys[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static List<string> EngramKeys(List<DData> layout)
        {
            List<string> keys = new List<string>();
            if (layout == null)
            {
                return keys;
            }
            for (int i = 0; i < layout.Count; i++)
            {
                // A null cell reads as slot 0.
                keys.Add($"{layout[i]?.QueryInt("s", 0) ?? 0}:{TeamPresetSnapshot.GetEngramForgeSkillIid(layout[i])}");
            }
            return keys;
        }
    }
}
