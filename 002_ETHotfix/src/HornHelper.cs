using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 喇叭: the announcements to the players.
    /// </summary>
    public static class HornHelper
    {
        /// <summary>
        /// The horn to every player of this server (MSG_G2G_HORN_SERVER, Api.Horn.SendDist).
        /// </summary>
        public static void ServerHorn(HornType type, object[] args)
        {
            SingleComponent<PlayerComponent>.Instance.ServerHorn(type, null, args);
        }

        // The least each horn announces: guessed, no table of the first commit holds them.
        private const Quality GrowQuality = Quality.Red;
        private const Quality StarQuality = Quality.Orange;
        private const Quality DrawQuality = Quality.Orange;
        private const int AwakenLevel = 5;
        private const int TowerLevelStep = 100;

        private static bool AtLeast(int quality, Quality least)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreaterOrEqual(quality, (int)least);
        }

        public static bool CheckHeroGrowHorn(int quality) => AtLeast(quality, GrowQuality);

        public static bool CheckHeroAwakenHorn(int awaken) => awaken >= AwakenLevel;

        public static bool CheckShapeStarHorn(int quality) => AtLeast(quality, StarQuality);

        public static bool CheckThroneStarHorn(int quality) => AtLeast(quality, StarQuality);

        /// <summary>
        /// Every hundredth floor of the tower.
        /// </summary>
        public static bool CheckTowerLevelHorn(int level) => level > 0 && level % TowerLevelStep == 0;

        public static bool CheckShapeDrawHorn(int quality) => AtLeast(quality, DrawQuality);

        public static bool CheckRemnantDrawHorn(int quality) => AtLeast(quality, DrawQuality);

        // Whether a player takes a server horn of that quality: no player setting of the first
        // commit holds a horn filter, so every player does.
        public static bool MatchHeroGrowHorn(Player player, int quality) => true;

        public static bool MatchShapeDrawHorn(Player player, int quality) => true;

        public static bool MatchRemnantDrawHorn(Player player, int quality) => true;

        public static bool MatchHeroDrawHorn(this Player player, Quality quality) => true;

        /// <summary>
        /// Who hears of a drawn card: everyone from DrawQuality up, the drawer alone for a purple one,
        /// nobody below.
        /// </summary>
        public static HornTargetType GetDrawHornObjectType(int card, int quality)
        {
            if (AtLeast(quality, DrawQuality))
            {
                return HornTargetType.Dist;
            }

            return AtLeast(quality, Quality.Purple) ? HornTargetType.Self : HornTargetType.None;
        }
    }
}
