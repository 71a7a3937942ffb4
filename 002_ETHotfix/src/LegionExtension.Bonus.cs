using ETModel;

namespace ETHotfix
{
    public static partial class LegionExtension
    {
        /// <summary>
        /// 军团奖励头像: whether the legion has got the figure item that unlocks by FigureUnlock.LegionBonus
        /// (FigureItemConfig.IsUnlock). The got ones are kept by id in the legion profile's "bi" (key guessed:
        /// no file here grants one, so none is had until something does).
        /// </summary>
        public static bool CheckBonusIcon(this Legion self, int id)
        {
            return self.Profile.GetData("bi")?.ContainsKey(id.ToString()) ?? false;
        }
    }
}
