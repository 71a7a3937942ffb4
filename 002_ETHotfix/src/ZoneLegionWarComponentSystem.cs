using ETModel;

namespace ETHotfix
{
    public static partial class ZoneLegionWarComponentSystem
    {
        /// <summary>
        /// A player's PvP power changed: the stronghold the player holds in the zone's legion war
        /// (kept under the player's guid, as the legion's own LegionPoint is) defends with the new
        /// power. Nothing while the war has no data or the player holds none.
        /// </summary>
        public static void MSG_CS2G_DIRTY_FIGURES(this ZoneLegionWarComponent self, string guid, long power)
        {
            LegionWarPoint point = self?.Data == null || string.IsNullOrEmpty(guid) ? null : self.GetPoint(guid);
            if (point != null)
            {
                point.Power = power;
            }
        }
    }
}
