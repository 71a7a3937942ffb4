using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 玩家档案: the setters and checks the commands call on PlayerProfile.
    /// </summary>
    public static class PlayerProfileSystem
    {
        /// <summary>
        /// The profile as the role loads (RoleExtension.Awake): its values are read from its data as they
        /// are and it keeps no index, so there is nothing to build (guessed: no file shows more).
        /// </summary>
        public static void Awake(PlayerProfile self)
        {
        }

        /// <summary>
        /// Moves the main line to a chapter and a level in it. What the callers' last argument
        /// (true when a chapter is entered) changes no file shows: it is taken and not used.
        /// </summary>
        public static void SetBattleChapter(this PlayerProfile self, int chapter, int level, bool enter = false)
        {
            self.BattleChapter = chapter;
            self.BattleLevel = level;
        }

        /// <summary>
        /// Puts the trial tower at the level (试炼塔层数).
        /// </summary>
        public static void SetTowerLevel(this PlayerProfile self, int level)
        {
            self.TowerLevel = level;
        }

        public static void SetBattleLevel(PlayerProfile self, int level)
        {
            self.BattleLevel = level;
        }

        /// <summary>
        /// A unit taken back (rolled back) owes the world tree coins its quality gave; the next harvest pays
        /// them first (CMD_WORLD_TREE_HARVEST).
        /// </summary>
        public static void AddWorldTreeUnitArrears(PlayerProfile self, UnitConfig config, int quality)
        {
            self.WorldTreeArrears += UnitQualityConfigCategory.Instance.GetWorldTreeCoin(config, quality);
        }

        /// <summary>
        /// A unit's new quality grows the world tree: the coins of that quality wait in WorldTreeData
        /// (under the unit id) until CMD_WORLD_TREE_HARVEST pays them.
        /// </summary>
        public static void AddWorldTreeUnitUpQuality(PlayerProfile self, UnitConfig config, int quality)
        {
            AddWorldTreeCoin(self, config.Id, UnitQualityConfigCategory.Instance.GetWorldTreeCoin(config, quality));
        }

        /// <summary>
        /// A unit gained for the first time grows the world tree by the coins of its own quality.
        /// </summary>
        public static void AddWorldTreeFirstUnit(PlayerProfile self, UnitConfig config)
        {
            AddWorldTreeUnitUpQuality(self, config, config.Quality);
        }

        private static void AddWorldTreeCoin(PlayerProfile self, int unitId, int coin)
        {
            if (coin <= 0)
            {
                return;
            }
            DData data = self.WorldTreeData ?? new DData();
            string key = unitId.ToString();
            data.Set(key, data.QueryInt(key) + coin);
            self.WorldTreeData = data;
        }

        /// <summary>
        /// Sets (or clears) the unlock flag of a slot, as PlayerProfile.SetUnlock does for unlock ids.
        /// </summary>
        public static void SetSlotUnlock(this Role role, UnitSlotConfig config, bool flag = true)
        {
            PlayerProfile.SlotFlagValue.Set(role.Profile, config.Id, flag);
        }

        /// <summary>
        /// After a slot is opened out of turn, opens the Front slots behind it (a Front slot follows
        /// slot Id - 1, as PlayerExtension.RefreshSlotUnlock has it); slots are in ascending Id, so a
        /// chain opens in one pass.
        /// </summary>
        public static void CheckSlotUnlock(PlayerProfile self)
        {
            foreach (UnitSlotConfig config in UnitSlotConfigCategory.Instance.GetSortConfigs())
            {
                if (config.SlotUnlockType == SlotUnlockType.Front && !self.IsSlotUnlock(config.Id) && self.IsSlotUnlock(config.Id - 1))
                {
                    PlayerProfile.SlotFlagValue.Set(self, config.Id, true);
                }
            }
        }

        /// <summary>
        /// The tutorial by its type name (TutorialMgr's key), as PlayerExtension.SetTutorials sets it.
        /// </summary>
        public static bool GetTutorialFinish(this PlayerProfile self, string key)
        {
            return self.GetTutorialFinish(TutorialMgr.Instance.GetTypeKey(key));
        }
    }
}
