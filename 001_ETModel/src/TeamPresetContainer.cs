using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 阵容预设: a role's team presets, each under the UID of its preset id.
    /// </summary>
    public class TeamPresetContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_TEAM_PRESET;

        public TeamPresetContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new TeamPresetEns(this, index, entityDB, isDirty);
        }

        public TeamPresetEns Get(long presetId)
        {
            return this.Query<TeamPresetEns>(RadixHelper.UID(presetId));
        }

        /// <summary>
        /// The presets of that team count in their sort order.
        /// </summary>
        public List<TeamPresetEns> GetByTeamCount(int teamCount)
        {
            List<TeamPresetEns> list = new List<TeamPresetEns>();
            foreach (DEntity entity in this.Values)
            {
                if (entity is TeamPresetEns preset && preset.TeamCount == teamCount)
                {
                    list.Add(preset);
                }
            }

            list.Sort((a, b) => a.SortOrder.CompareTo(b.SortOrder));
            return list;
        }

        /// <summary>
        /// The default-name serial numbers the presets hold (0: a preset with its own name).
        /// </summary>
        public HashSet<int> GetOccupiedDefaultNameNumbers()
        {
            HashSet<int> numbers = new HashSet<int>();
            foreach (DEntity entity in this.Values)
            {
                if (entity is TeamPresetEns preset && preset.DefaultNameNo > 0)
                {
                    numbers.Add(preset.DefaultNameNo);
                }
            }

            return numbers;
        }
    }
}
