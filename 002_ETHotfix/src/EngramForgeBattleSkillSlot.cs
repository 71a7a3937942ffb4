/*
 * Holds one battle skill slot's unlock state, item and child item with their levels, and the skill
 * id.
 */
using NLog;

namespace ETHotfix
{
    [ETModel.HideInHierarchy]
    public class EngramForgeBattleSkillSlot
    {
        public int Slot;
        public bool IsUnlock;
        public int ItemId;
        public int Level;
        public int ChildItemId;
        public int ChildLevel;
        public int ChildSkill;
        public int SkillId;

        /// <summary>
        /// False unless unlocked with positive item and skill ids.
        /// </summary>
        public bool HasSkill { get { return IsUnlock && ItemId > 0 && SkillId > 0; } }
    }
}
