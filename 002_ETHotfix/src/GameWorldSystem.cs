using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The game server's world: what it marks once for all its players.
    /// </summary>
    public static class GameWorldSystem
    {
        /// <summary>
        /// 远野之战: the chapters whose max stars a player of this world has reached (the horn goes out once
        /// a chapter), kept in the world's game profile beside its p1 to p6 (the key is guessed).
        /// </summary>
        private static readonly BitFlagValue s_PassTohne = new BitFlagValue("p7", 1);

        public static bool CheckPassTohne(World self, int chapter)
        {
            return s_PassTohne.Check(self.Game, chapter);
        }

        public static void SetPassTohne(World self, int chapter)
        {
            s_PassTohne.Set(self.Game, chapter);
        }

        public static void ClearPassTohne(World self)
        {
            foreach (TohnoConfig config in TohnoConfigCategory.Instance.GetAll())
            {
                s_PassTohne.Set(self.Game, config.Id, false);
            }
        }

        /// <summary>
        /// One more role registered on this server (RoleSystem.CreateRole).
        /// </summary>
        public static void AddRegister(World self)
        {
            self.Misc.TotalRegister++;
        }
    }
}
