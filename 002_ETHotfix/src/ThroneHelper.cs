using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 王座: the skill key of a throne's skill at its star's skill level, made as ZodiacHelper makes
    /// its skill keys.
    /// </summary>
    [HideInHierarchy]
    public class ThroneHelper : SingleComponent<ThroneHelper>
    {
        /// <summary>
        /// Level 1 or lower uses the bare skill name; level 3 turns "X" into "X3".
        /// </summary>
        public string GetSkillKey(string skill, int level)
        {
            if (level <= 1)
            {
                return skill;
            }

            return $"{skill}{level}";
        }
    }
}
