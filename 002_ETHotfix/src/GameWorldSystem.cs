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

        /// <summary>
        /// 竞技场膜拜: the ranks (1 to 3) yesterday's ladder top had a player at, one bit a rank, kept
        /// beside the tohno flags (the key is guessed).
        /// </summary>
        private static readonly BitFlagValue s_YesterdayLadder = new BitFlagValue("p8", 1);

        /// <summary>
        /// 试炼塔全服: the highest storey of the single or team tower whose top ten the server has filled
        /// (kept in TrialTowerSingle/TrialTowerAll); it never goes down.
        /// </summary>
        public static void SetTrialRankMaxStorey(GameWorldProfile self, int storey, bool isSingle)
        {
            if (isSingle)
            {
                self.TrialTowerSingle = System.Math.Max(self.TrialTowerSingle, storey);
            }
            else
            {
                self.TrialTowerAll = System.Math.Max(self.TrialTowerAll, storey);
            }
        }

        /// <summary>
        /// Whether the server has filled the top ten of the storey of the single or team tower.
        /// </summary>
        public static bool CheckTrialRankMaxStorey(GameWorldProfile self, int storey, bool isSingle)
        {
            return storey <= (isSingle ? self.TrialTowerSingle : self.TrialTowerAll);
        }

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

        /// <summary>
        /// Writes the world back to its store (in the background) when it changed since it was last saved.
        /// </summary>
        public static void Save(ServerDomain self)
        {
            self.SaveAsync().Coroutine();
        }

        public static void ClearYesterdayLadderRecord(World self)
        {
            s_YesterdayLadder.Reset(self.Game);
        }

        public static void SetYesterdayLadderRecord(World self, RankRecord[] tops)
        {
            for (int i = 0; i < tops.Length; i++)
            {
                if (tops[i] != null)
                {
                    s_YesterdayLadder.Set(self.Game, i + 1);
                }
            }
        }

        public static bool CheckYesterdayLadderRecord(World self, int rank)
        {
            return s_YesterdayLadder.Check(self.Game, rank);
        }
    }
}
