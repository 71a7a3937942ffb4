using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class MazeInfoExtension
    {
        /// <summary>
        /// A run lasts SEASONTIME (48 hours) from the day it was refreshed on, as CMD_MAZE_START
        /// counts it; with no run yet the time is over too.
        /// </summary>
        public static bool CheckTimeOver(this MazeInfo self)
        {
            return DateMgr.Game.Now >= self.RefreshTime + MazeInfo.SEASONTIME;
        }

        /// <summary>
        /// Adds the bonuses paid to those recorded for the run (amount by class id), which
        /// CMD_MAZE_ASSISTANT deducts from its catch-up.
        /// </summary>
        public static void AddRewardData(this MazeInfo self, List<BonusInfo> bonus)
        {
            DData data = self.RewardData ?? new DData();
            foreach (BonusInfo item in bonus)
            {
                string key = item.ClassId.ToString();
                data.Set(key, data.QueryInt(key) + item.Amount);
            }

            self.RewardData = data;
        }

        /// <summary>
        /// A storey's reward may be taken once (its bonus flag), after its six battles (the most
        /// CMD_MAZE_NULL_POINT lets a storey meet).
        /// </summary>
        public static bool CheckStoreyReward(this MazeInfo self)
        {
            return !self.GetBonusFlags(self.InStorey) && self.BattleCount1 + self.BattleCount2 >= 6;
        }

        /// <summary>
        /// The team cache of the next battle: the heroes' state as the last battles left it.
        /// </summary>
        public static DData BuildPlayerData(this MazeInfo self)
        {
            return self.PlayerData;
        }
            /// <summary>
        /// The three goods (index 0 to 2) of the secret shop the role is in: one row of each slot
        /// of the chapter (MazeSecretShopConfigCategory.GetConfigBySlot), drawn from the run's
        /// seed and the shop's node, so they stay the same while the run lasts.
        /// </summary>
        public static List<int> GetShopData(this MazeInfo self)
        {
            RandomX random = new RandomX(self.RandomSeed + self.InNode);
            List<int> list = new List<int>();
            for (int slot = 0; slot < 3; ++slot)
            {
                List<MazeSecretShopConfig> configs = MazeSecretShopConfigCategory.Instance.GetConfigBySlot(self.InChapter, slot);
                list.Add(configs[random.Next(configs.Count)].Id);
            }

            return list;
        }

        /// <summary>
        /// The three relics offered on a battle node: relics the role doesn't have yet, drawn by
        /// their Weight from the run's seed and the node, so they stay the same while the run lasts.
        /// </summary>
        public static List<int> GetRemainsList(this MazeInfo self, int nodeId)
        {
            RandomX random = new RandomX(self.RandomSeed + nodeId);
            List<int> remains = self.Remains ?? new List<int>();
            List<MazeRemainsConfig> pool = new List<MazeRemainsConfig>();
            foreach (IConfig config in MazeRemainsConfigCategory.Instance.GetAll())
            {
                MazeRemainsConfig remainsConfig = (MazeRemainsConfig) config;
                if (remainsConfig.Weight > 0 && !remains.Contains(remainsConfig.Id))
                {
                    pool.Add(remainsConfig);
                }
            }

            List<int> list = new List<int>();
            while (list.Count < 3 && pool.Count > 0)
            {
                int total = 0;
                foreach (MazeRemainsConfig config in pool)
                {
                    total += config.Weight;
                }

                int ran = random.Next(total);
                int index = 0;
                while (ran >= pool[index].Weight)
                {
                    ran -= pool[index].Weight;
                    ++index;
                }

                list.Add(pool[index].Id);
                pool.RemoveAt(index);
            }

            return list;
        }
    }
}
