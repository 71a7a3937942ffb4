using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 家园守卫's team checks, battle team, assists and progress rewards (CMD_HOME_GUARD). No file shows
    /// these rules; each is the plainest the commands accept and is guessed: the next level's LockSlot
    /// is how many slots may hold units, the endless battles replay the last level with units a level
    /// higher per endless level won, AssistCount assists are offered per choice, a chapter's i-th
    /// reward comes with its i-th level, and each endless level won gives one endless reward.
    /// </summary>
    public static partial class HomeGuardInfoExtension
    {
        private const int AssistCount = 3;
        private const int MaxAssistLevel = 5;

        private static Role GetRole(this HomeGuardInfo self)
        {
            return ((IRoleObject)self).Domain;
        }

        private static List<long> GetTeamUnits(this HomeGuardInfo self)
        {
            List<long> units = new List<long>();
            foreach (string key in self.Slots?.Keys ?? new Dictionary<string, object>().Keys)
            {
                long iid = self.Slots.QueryData(key)?.QueryLong("iid") ?? 0;
                if (iid != 0)
                {
                    units.Add(iid);
                }
            }
            return units;
        }

        /// <summary>
        /// Whether another unit of the same kind (UnitId) as the unit stands in the team.
        /// </summary>
        public static bool CheckSameInTeam(this HomeGuardInfo self, long iid)
        {
            Role role = self.GetRole();
            int unitId = role.GetUnit(iid)?.UnitId ?? 0;
            foreach (long other in self.GetTeamUnits())
            {
                if (other != iid && role.GetUnit(other)?.UnitId == unitId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether one more unit may stand in the team: fewer units than the slots open (lockSlot).
        /// </summary>
        public static bool CheckSlotLock(this HomeGuardInfo self, int lockSlot)
        {
            return self.GetTeamUnits().Count < lockSlot;
        }

        /// <summary>
        /// Whether the team has a unit to fight with.
        /// </summary>
        public static bool CheakTeam(this HomeGuardInfo self)
        {
            return self.GetTeamUnits().Count > 0;
        }

        /// <summary>
        /// Whether there is a next level to fight.
        /// </summary>
        public static bool CheckUnlockLevel(this HomeGuardInfo self)
        {
            return HomeGuardLevelConfigCategory.Instance.Get(self.Level + 1) != null;
        }

        public static int GetEndlessBattleId(this HomeGuardInfo self)
        {
            return HomeGuardLevelConfigCategory.Instance.MaxId;
        }

        public static int GetEndlessUnitLevel(this HomeGuardInfo self)
        {
            int last = HomeGuardLevelConfigCategory.Instance.Get(self.GetEndlessBattleId())?.UnitLevel ?? 0;
            return last + self.EndlessLevel + 1;
        }

        /// <summary>
        /// The team the battle is fought with: the role's attack team with the home guard's units,
        /// their level and quality, the battle and whether it is endless.
        /// </summary>
        public static DData GetTeamDb(this HomeGuardInfo self, int unitLevel, int quality, int battleId, bool isEndless)
        {
            DData team = self.GetRole().Player.GetTeamDb(TeamType.Attack);
            team.Set("units", self.GetTeamUnits());
            team.Set("lv", unitLevel);
            team.Set("quality", quality);
            team.Set("enemyLevel", battleId);
            team.Set("isEndless", isEndless);
            return team;
        }

        /// <summary>
        /// The assists offered for the next choice (drawn from the battle's seed and the choices made):
        /// a base equipment not yet held, the next of an equipment held (ids up to 1000), or a unit of
        /// the team below the top assist level (its IID).
        /// </summary>
        public static List<long> GetAssists(this HomeGuardInfo self)
        {
            HashSet<int> held = new HashSet<int>();
            foreach (var pair in self.Equip ?? new DData())
            {
                held.Add((pair.Value as DData)?.QueryInt("id") ?? 0);
            }
            List<long> pool = new List<long>();
            foreach (int id in HomeGuardEquipConfigCategory.Instance.Keys)
            {
                HomeGuardEquipConfig config = HomeGuardEquipConfigCategory.Instance.Get(id);
                if (!held.Contains(id) && (config.IsBaseEquip ? held.Count < 6 : held.Contains(config.Parent)))
                {
                    pool.Add(id);
                }
            }
            foreach (var pair in self.UnitLevel ?? new DData())
            {
                if ((pair.Value as DData)?.QueryInt("lv") < MaxAssistLevel)
                {
                    pool.Add(long.Parse(pair.Key));
                }
            }

            Random random = new Random((int)(self.RandomSeed ^ self.AssistLevel));
            List<long> assists = new List<long>();
            while (assists.Count < AssistCount && pool.Count > 0)
            {
                int index = random.Next(pool.Count);
                assists.Add(pool[index]);
                pool.RemoveAt(index);
            }
            return assists;
        }

        /// <summary>
        /// A chapter's i-th progress reward: not taken yet, and its level reached.
        /// </summary>
        public static bool CanClaimRewards(this HomeGuardInfo self, int chapter, int index)
        {
            int need = Math.Max(chapter - 1, 0) * CommonConfig.HomeGuardReward.Length + index + 1;
            return !self.CheckReward(chapter, index) && self.Level >= need;
        }

        /// <summary>
        /// The endless rewards come three to a round; the round of the next one to take.
        /// </summary>
        public static int GetEndlessRewardRound(this HomeGuardInfo self)
        {
            return self.EndlessReward / 3;
        }

        public static bool CanClaimEndlessRewards(this HomeGuardInfo self, int round, int index)
        {
            int reward = round * 3 + index;
            return self.EndlessReward == reward && self.EndlessLevel > reward;
        }
    }
}
