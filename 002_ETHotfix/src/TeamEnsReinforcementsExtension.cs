using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 布阵增援: which heroes of a team back which reinforcement slot, one flag of TeamEns.ReinforcementsSet
    /// each (a reinforcement slot's eight flags from (slot % 100 - 1) * 8, by hero index: guessed).
    /// </summary>
    public static class TeamEnsReinforcementsExtension
    {
        private const int FlagsPerSlot = 8;

        private static int FlagIndex(int castleSlot, int heroIndex)
        {
            return (castleSlot % 100 - 1) * FlagsPerSlot + heroIndex;
        }

        /// <summary>
        /// Sets (or clears) that the hero of heroSlot backs the reinforcement slot castleSlot.
        /// </summary>
        public static void SetReinforcementsSet(this TeamEns self, int heroSlot, int castleSlot, bool flag)
        {
            int heroIndex = UnitSlotConfigCategory.Instance.GetHeroIndex(heroSlot);
            if (heroIndex <= 0 || heroIndex >= FlagsPerSlot)
            {
                return;
            }
            TeamEns.ReinforcementsSet.Set(self, FlagIndex(castleSlot, heroIndex), flag);
        }

        public static void ClearReinforcementsSet(this TeamEns self)
        {
            TeamEns.ReinforcementsSet.Reset(self);
        }

        /// <summary>
        /// The hero indexes backing each reinforcement slot, under the slot's id; slots with none left out.
        /// </summary>
        public static DData ExportReinforcementsSet(this TeamEns self)
        {
            DData data = new DData();
            foreach (UnitSlotConfig config in UnitSlotConfigCategory.Instance.GetSortConfigs())
            {
                if (config.UnitType != UnitType.Reinforcements)
                {
                    continue;
                }
                List<int> heroIndexes = new List<int>();
                for (int heroIndex = 1; heroIndex < FlagsPerSlot; heroIndex++)
                {
                    if (TeamEns.ReinforcementsSet.Check(self, FlagIndex(config.Id, heroIndex)))
                    {
                        heroIndexes.Add(heroIndex);
                    }
                }
                if (heroIndexes.Count > 0)
                {
                    data.Set(config.Id.ToString(), heroIndexes);
                }
            }
            return data;
        }
    }
}
