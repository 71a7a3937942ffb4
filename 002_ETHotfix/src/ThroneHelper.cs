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
        /// The behaviour key of the skill at that level (SkillHelper.GetSkillId: level 1 or lower is
        /// the skill itself).
        /// </summary>
        public string GetSkillKey(int skill, int level)
        {
            return UnitSkillConfigCategory.Instance.GetSkillKey(SkillHelper.GetSkillId(skill, level));
        }
    }
}
