using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class PlayerProfileDressExtension
    {
        /// <summary>
        /// The ids of the dresses the player has (their SaveKey flags in HaveDress), as
        /// BattleTeamData reads "HaveDressList".
        /// </summary>
        public static List<int> GetAllUnitDress(this PlayerProfile self)
        {
            List<int> list = new List<int>();
            foreach (UnitDressConfig config in UnitDressConfigCategory.Instance.GetAll())
            {
                if (self.GetHaveDress(config.SaveKey))
                    list.Add(config.Id);
            }
            return list;
        }
    }
}
