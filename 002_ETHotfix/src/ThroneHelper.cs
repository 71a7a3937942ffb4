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
        /// Whether the player's throne has the unit slot open: its star's row opens Slot slots
        /// (ThroneStarConfig); false for a throne the player lacks.
        /// </summary>
        public bool CheckThroneSlotUnlock(Player player, int throneId, int slot)
        {
            ThroneEns throne = player.Thrones.Get(throneId);
            ThroneConfig config = throne != null ? ThroneConfigCategory.Instance.Get(throneId) : null;
            if (config == null)
            {
                return false;
            }
            ThroneStarConfig star = ThroneStarConfigCategory.Instance.GetConfig(config.Quality, throne.Star);
            return star != null && slot < star.Slot;
        }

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
