/*
 * Keeps match teams in a string-keyed container on MatchTeamComponent. Each entry is a
 * MatchTeamEntity whose Team field holds the team's DData. Init creates the component's Data
 * through GameplayDomain. Add and AddOrReplace both generate an id when none is given, and differ
 * only in how they treat an id that already exists. The getters read the same container, and
 * Remove deletes from it.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class MatchTeamComponentLoadSystem : LoadSystem<MatchTeamComponent>
    {
        public override void Load(MatchTeamComponent self)
        {
            self.Load();
        }
    }

    public static class MathTeamSystem
    {
        public static void Load(this MatchTeamComponent self)
        {
        }

        public static async ETTask Init(this MatchTeamComponent self)
        {
            self.Data = await GameplayDomain.Create<MatchTeam>();
        }

        public static void OnReplace(this MatchTeamEntity self)
        {
        }

        /// <summary>
        /// If the index already exists, this logs an error and returns the existing entity with its
        /// Team left unchanged, so the passed data is dropped.
        /// </summary>
        public static MatchTeamEntity Add(this MatchTeamComponent self, DData data, string index = "")
        {
            if (string.IsNullOrEmpty(index))
            {
                // An empty or null index gets a fresh unique id, turned into a string by
                // RadixHelper.UID, so callers may omit the key.
                index = RadixHelper.UID(IdGenerater.GenerateId());
            }

            if (self.Container.Contains(index)) //队伍已经存在
            {
                Log.Error("[MatchTeam]匹配队伍已经包含了ID[" + index + "]，请勿重复添加，如需覆盖使用 AddOrReplace ！！");
                return self.Get(index);
            }

            // The entity is created with an empty DData and only then given the caller's data as
            // its Team.
            var entity = self.Container.New(index, new DData()) as MatchTeamEntity;
            entity.Team = data;
            return entity;
        }

        /// <summary>
        /// For an existing id, the same entity object is kept and its Team is overwritten.
        /// OnReplace runs only in that case, after the new Team is set; a freshly created entity
        /// never gets it.
        /// </summary>
        public static MatchTeamEntity AddOrReplace(this MatchTeamComponent self, DData data, string index = "")
        {
            if (string.IsNullOrEmpty(index))
            {
                index = RadixHelper.UID(IdGenerater.GenerateId());
            }

            MatchTeamEntity entity;
            bool replace = self.Container.Contains(index);
            if (replace)
            {
                entity = self.Get(index);
            }
            else
            {
                entity = self.Container.New(index, new DData()) as MatchTeamEntity;
            }

            entity.Team = data;
            if (replace)
            {
                entity.OnReplace();
            }

            return entity;
        }

        public static MatchTeamEntity Get(this MatchTeamComponent self, string index)
        {
            var entity = self.Container.Query(index) as MatchTeamEntity;
            return entity;
        }

        public static DData GetTeam(this MatchTeamComponent self, string index)
        {
            var entity = self.Container.Query(index) as MatchTeamEntity;
            // Returns null when no entity exists under the index.
            return entity?.Team;
        }

        /// <summary>
        /// Returns null for a null or empty id list. Otherwise the result has one slot per id, in
        /// the same order, with null where no team exists. For example, ["a","x"] with only "a"
        /// stored gives [teamA, null].
        /// </summary>
        public static List<DData> GetTeams(this MatchTeamComponent self, List<string> list)
        {
            if (list == null || list.Count <= 0)
            {
                return null;
            }

            List<DData> resultList = new List<DData>();
            for (int i = 0; i < list.Count; i++)
            {
                DData rankData = self.GetTeam(list[i]);
                resultList.Add(rankData);
            }

            return resultList;
        }

        public static void Remove(this MatchTeamComponent self, string index)
        {
            // A null or empty index is ignored rather than passed to the container.
            if (string.IsNullOrEmpty(index))
            {
                return;
            }

            self.Container.Remove(index);
        }
    }
}
