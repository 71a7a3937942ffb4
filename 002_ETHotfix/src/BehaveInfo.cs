using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A behaviour tree's own settings (NPBehaveData.args, read with the tree's json): the columns of
    /// the skill it plays (a UnitSkillConfig's, made from ExportSkill) and the other behaviours that
    /// come with it (ExtBehaveIds).
    /// </summary>
    public class BehaveInfo
    {
        public DData Skill;

        public List<string> ExtBehaveIds;

        /// <summary>
        /// The skill's columns for the behaviour (its BehaviorId set to it); null without them.
        /// </summary>
        public DData ExportSkill(string behaveId)
        {
            if (Skill == null)
            {
                return null;
            }
            DData data = new DData();
            data.CopyDeeply(Skill, true);
            data.Set("BehaviorId", behaveId);
            return data;
        }
    }
}
