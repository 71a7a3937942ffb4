using System.Collections.Generic;

namespace ETModel
{
    public partial class PlayerProfile
    {
        /// <summary>
        /// The skill slots as kept before they went per theme (SkillSlotsData); RepairHive moves
        /// them under "0". The key is guessed.
        /// </summary>
        public List<int> SkillSlots
        {
            get { return GetIntList("ss"); }
            set { Set("ss", value); }
        }

        /// <summary>
        /// The collection skills as kept before they went per theme (CollectionSkillsData); RepairHive
        /// moves them under "0". The key is guessed.
        /// </summary>
        public List<int> CollectionSkills
        {
            get { return GetIntList("cs"); }
            set { Set("cs", value); }
        }
    }
}
