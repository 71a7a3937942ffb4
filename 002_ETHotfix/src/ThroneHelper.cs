using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 王座: the skill key of a throne's skill at its star's skill level.
    /// </summary>
    [HideInHierarchy]
    public class ThroneHelper : SingleComponent<ThroneHelper>
    {
        /// <summary>
        /// The behaviour key of the skill at that level (SkillHelper.GetSkillId: level 1 or lower is
        /// the skill itself).
        /// </summary>
        public string GetSkillKey(int skill, int level)
        {
            return UnitSkillConfigCategory.Instance.GetSkillKey(SkillHelper.GetSkillId(skill, level));
        }
    }
}
