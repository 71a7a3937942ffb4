using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role's own random sequences (lent from RandomX's pool: dispose them when done).
    /// </summary>
    public static class RoleRandomExtension
    {
        /// <summary>
        /// The sequence of this role for the seed: the same role and seed always give the same one.
        /// </summary>
        public static RandomX GetRandom(this Role self, long seed)
        {
            return RandomX.Get(self.ActorId + seed);
        }

        /// <summary>
        /// The role's sequence of today: the same all day, another the next day.
        /// </summary>
        public static RandomX GetDailyRandom(this Role self, long seed = 0)
        {
            return self.GetRandom(DateMgr.Game.GetDayStartTime() + seed);
        }
    }
}
