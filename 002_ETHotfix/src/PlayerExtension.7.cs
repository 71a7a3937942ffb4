/*
 * Extension methods on Player, and a few on Role, for several game systems. They build per-unit
 * equipment snapshots in a team DData, manage shape and collection skill slots, gate the diamond
 * adventure, look up items and equipment, price quick completion in diamonds, and apply profit
 * rates. Skill slots live in Profile.SkillSlotsData and Profile.CollectionSkillsData, keyed by the
 * team type as a string. Any team type that is not multi-skill-mutex reads and writes the Main key
 * instead. Validation sits in the Check methods, which return a message key or null, while the Set
 * methods write without checking, so callers run the matching Check first. The profit helpers
 * scale a value by rates read from Role.ProfitData.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// For each slot entry whose unit is a hero, writes one record per entry of
        /// GlobalConstant.EquipTypes, in that order, under the unit's IID string. The record holds
        /// the equipped item only if it is Red quality or better; otherwise it holds a default Red
        /// item with level, star, awake and slevel left at 0.
        /// </summary>
        private static void BuildGodFallEquipDates(this Player self, DData teamDb)
        {
            // SlotInfos may be absent; "GodFallEquipDate" is still added, just empty.
            List<DData> slotInfos = teamDb.QueryDataList("SlotInfos");

            DData godFallEquipDates = new DData();
            if (slotInfos != null)
            {
                foreach (DData data in slotInfos)
                {
                    long iid = data.QueryLong("IID");

                    var unit = self.GetUnit(iid);
                    // Unknown IIDs and non-hero units get no entry.
                    if (unit == null || !unit.IsHero())
                    {
                        continue;
                    }

                    // i is the position in EquipTypes; GetHeroEquip takes a 1-based position,
                    // hence i + 1 below.
                    int i = 0;
                    List<DData> equipDatas = new List<DData>();
                    foreach (EquipType etyep in GlobalConstant.EquipTypes)
                    {
                        int eid = 0;
                        int lv = 0;
                        int st = 0;
                        int ak = 0;
                        int slv = 0;
                        DData equipDate = new DData();

                        HeroEquipEns heroEquip = unit.GetEquipEns(etyep);
                        // Equipment below Red, and empty slots, both fall through to the default
                        // item.
                        if (heroEquip != null && ItemConfigCategory.Instance.GetItemQuality(heroEquip.ClassId).IsGreaterOrEqual(Quality.Red))
                        {
                            eid = heroEquip.ClassId;
                            lv = heroEquip.Level;
                            st = heroEquip.Star;
                            ak = heroEquip.Awake;
                            slv = heroEquip.SLevel;
                        }
                        else
                        {
                            // Only the id is filled here, so a default record always has lv, st,
                            // ak and slv of 0.
                            eid = ItemConfigCategory.Instance.GetHeroEquip(i + 1, Quality.Red);
                        }
                        equipDate.Set("EquipId", eid);
                        equipDate.Set("lv", lv);
                        equipDate.Set("st", st);
                        equipDate.Set("ak", ak);
                        equipDate.Set("slv", slv);
                        equipDatas.Add(equipDate);
                        i++;
                    }

                    // Each hero maps to a list aligned with EquipTypes, for example five entries
                    // if EquipTypes holds five types.
                    godFallEquipDates.Add(iid.ToString(), equipDatas);
                }
            }
            teamDb.Add("GodFallEquipDate", godFallEquipDates);
        }

        /// <summary>
        /// Copies the maze remains count into teamDb, then for each Role-type unit builds an
        /// equipment id array from MazeInfo.EquipQulity plus the maze holy item level, stored under
        /// "BuildEquipHoly".
        /// </summary>
        private static void BuildMazeBattleDate(this Player self, DData teamDb)
        {
            teamDb.Set("Remains", self.MazeInfo.Remains);

            DData date = new DData();
            // SlotInfos is iterated without a null guard, so it must already be present in teamDb.
            List<DData> slotInfos = teamDb.QueryDataList("SlotInfos");
            foreach (DData data in slotInfos)
            {
                long iid = data.QueryLong("IID");

                var unit = self.GetUnit(iid);
                // Filters on RoleType.Role rather than IsHero, unlike the god-fall builder.
                if (unit == null || unit.Type != (int)RoleType.Role)
                {
                    continue;
                }

                // i is 1-based because GetHeroEquip takes a 1-based position; eids[i - 1] stores
                // it at 0-based index.
                int i = 1;
                // eids has four entries, so EquipQulity must hold at most four qualities; entries
                // past its length stay 0.
                int[] eids = new int[4];
                foreach (var quality in self.MazeInfo.EquipQulity)
                {
                    int eid = ItemConfigCategory.Instance.GetHeroEquip(i, (Quality)quality);
                    eids[i - 1] = eid;
                    i++;
                }

                // Every qualifying unit gets the same Eq array contents and the same Hl level,
                // since both come from MazeInfo, not from the unit.
                date.Set(data.QueryLong("IID").ToString(),
                    new DData { { "Eq", eids },
                        { "Hl", self.MazeInfo.HolyItemLv }
                    });
            }
            teamDb.Set("BuildEquipHoly", date);
        }

        #region Shape

        /// <summary>
        /// 获取以解锁的技能格数量
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static int GetShapeUnlockSlot(this Player self)
        {
            // The number of unlocked shape slots comes from the factory config for the current
            // ArtisanLevel; a missing config means no slots are unlocked.
            ShapeFactoryConfig shapeFactoryConfig = ShapeFactoryConfigCategory.Instance.Get(self.Profile.ArtisanLevel);
            return shapeFactoryConfig != null ? shapeFactoryConfig.Slot : 0;
        }

        /// <summary>
        /// 检查技能格解锁状态 以解锁返回true  否则 false
        /// </summary>
        /// <param name="self"></param>
        /// <param name="slot">技能格 从 0 开始计数</param>
        /// <returns></returns>
        public static bool CheckShapeSlotUnlock(this Player self, int slot)
        {
            return self.GetShapeUnlockSlot() >= slot;
        }


        /// <summary>
        /// 检查工匠是否可以升级
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static string CheckArtisanUpgrade(this Player self)
        {
            // The config count is treated as the maximum level, so level N's upgrade reads config
            // N + 1. This assumes configs are keyed 1..Count.
            int configLength = ShapeFactoryConfigCategory.Instance.Count;
            if (self.Profile.ArtisanLevel >= configLength)
            {
                return "ArkLab_Max_Level";
            }

            // The costs checked below are those of the next level, not the current one.
            ShapeFactoryConfig newConfig = ShapeFactoryConfigCategory.Instance.Get(self.Profile.ArtisanLevel + 1);

            // Costs are checked in a fixed order: exp, then gold, then diamond, so only the first
            // shortfall is reported. Null means the upgrade can proceed.
            if (!self.CheckCost(1080, newConfig.Exp))
            {
                return "ArkLab_Exp_NoEnough";
            }

            if (!self.CheckCost((int)ItemId.GOLD, newConfig.Gold))
            {
                return "NotEnough_Gold";
            }

            if (!self.CheckCost((int)ItemId.DIAMOND, newConfig.Diamond))
            {
                return "NotEnough_Diamond";
            }
            return null;
        }
        #endregion

        #region Collect 
        public static int GetCollectUnlockSlot(this Player self)
        {
            // Counts every CollectionSlots threshold that CollectValue reaches, with no assumption
            // that the array is sorted. For example, thresholds [0, 100, 300] and a value of 150
            // give 2 slots.
            int slot = 0;
            int totalValue = self.Profile.CollectValue;
            for (int i = 0, length = CommonConfig.CollectionSlots.Length; i < length; i++)
            {
                if (totalValue >= CommonConfig.CollectionSlots[i])
                {
                    slot++;
                }
            }

            return slot;
        }

        /// <summary>
        /// 获取技能
        /// </summary>
        /// <param name="self"></param>
        /// <param name="skill">技能Id</param>
        /// <param name="teamType">队伍类型</param>
        /// <returns></returns>
        public static int GetSkillSlot(this Player self, int skill, int teamType)
        {
            // Returns the 0-based slot of the skill in the team's list, or -1 when it is not
            // equipped.
            List<int> ids = self.GetSkillSlots(teamType);
            return ids != null ? ids.IndexOf(skill) : -1;
        }
        
        /// <summary>
        /// 替换成新技能 并保存
        /// </summary> 
        /// <param name="slot">格子下标 从 0 开始计数</param>
        /// <param name="skill">技能Id</param>
        /// <param name="teamType">队伍类型</param>
        public static void SetSlotSkill(this Player self, int slot, int skill, int teamType)
        {
            // The container is created on first use so the Set call below always has a target.
            if (self.Profile.SkillSlotsData == null)
            {
                self.Profile.SkillSlotsData = new DData();
            }

            // Teams that are not multi-skill-mutex share the Main list, so writing for them
            // changes Main.
            if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
            {
                teamType = (int)TeamType.Main;
            }

            List<int> ids;
            // A present key whose list cannot be read is treated the same as a missing key: start
            // from an empty list.
            if (self.Profile.SkillSlotsData.ContainsKey(teamType.ToString()))
            {   //队伍可多带技能 类型区分
                ids = self.Profile.SkillSlotsData.QueryIntList(teamType.ToString());
                if (ids == null)
                {
                    ids = new List<int>();
                }
            }
            else
            {
                ids = new List<int>();
            }

            // Pads with 0, which means empty, up to the target slot. For example, ids [5] with
            // slot 3 becomes [5, 0, 0, skill]. A negative slot makes the indexer below throw.
            for (int i = ids.Count; i <= slot; i++)
            {
                ids.Add(0);
            }
            ids[slot] = skill;

            // The whole list is written back, which replaces whatever was stored for that team
            // key.
            self.Profile.SkillSlotsData.Set(teamType.ToString(), ids);
            self.Profile.SkillSlotsData = self.Profile.SkillSlotsData;
        }


        /// <summary>
        /// Finds where a new shape skill can go. It returns the first empty entry (id &lt;= 0)
        /// inside the unlocked range; failing that, the next append index if the list is shorter
        /// than the range; otherwise -1.
        /// </summary>
        public static int GetFreeSlot(this Player self, int teamType)
        {
            int unlockAmount = self.GetShapeUnlockSlot();
            List<int> ids = self.GetSkillSlots(teamType);

            if (ids == null)
            {
                if (unlockAmount <= 0)
                {
                    return -1;
                }
                return 0;
            }

            // The team config uses the raw teamType, even when the list itself was read from the
            // Main key.
            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);

            // A positive CastleSkill caps the unlocked count only when it is smaller. For example,
            // 3 unlocked with CastleSkill 2 gives 2.
            if (teamConfig != null && teamConfig.CastleSkill > 0 && teamConfig.CastleSkill < unlockAmount)
            {
                unlockAmount = teamConfig.CastleSkill;
            }

            // With unlock 2 and ids [7, 0, 9], index 1 is returned. With ids [7, 8], there is no
            // empty entry, and a count of 2 is not below 2, so the result is -1.
            int length = System.Math.Min(unlockAmount, ids.Count);
            for (int i = 0; i < length; i++)
            {
                if (ids[i] <= 0)
                {
                    return i;
                }
            }

            if (ids.Count < unlockAmount)
            {
                return ids.Count;
            }
            return -1;
        }

        //是否可以放技能
        public static bool CheckEmptySlot(this Player self, int teamType)
        {
            // Returns true in exactly the cases where GetFreeSlot returns an index; it checks the
            // short-list case before scanning for empty entries.
            int unlockAmount = self.GetShapeUnlockSlot();
            List<int> ids = self.GetSkillSlots(teamType);

            if (ids == null)
            {
                return unlockAmount > 0;
            }

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);

            if (teamConfig != null && teamConfig.CastleSkill > 0 && teamConfig.CastleSkill < unlockAmount)
            {
                unlockAmount = teamConfig.CastleSkill;
            }

            //技能槽没满 有空
            if (ids.Count < unlockAmount)
            {
                return true;
            }

            //检查原来技能中是不是有空的
            int length = System.Math.Min(unlockAmount, ids.Count);
            for (int i = 0, end = length; i < end; i++)
            {
                if (ids[i] <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取 技能乘以器等级
        /// </summary> 
        /// <param name="self"></param>
        /// <param name="skillId">技能Id</param>
        /// <returns>技能乘以器等级</returns>
        public static int GetShapeSkillLevel(this Player self, int skillId)
        {
            // Maps the skill to its shape and reports the shape's star + 1. An owned shape at star
            // 0 therefore counts as level 1, and 0 means the shape is not owned, which
            // CheckSetShapeSkill treats as locked.
            int shapeId = ShapesConfigCategory.Instance.GetShapeBySkill(skillId);
            ShapeEns shape = self.ShapeContainer.Get(shapeId);
            if (shape == null)
            {
                return 0;
            }

            return shape.Star + 1;
        }

        /// <summary>
        /// 获取当前装备中的技能
        /// </summary>
        /// <param name="self"></param>
        /// <param name="slot">格子下标 从 0 开始计数</param>
        /// <param name="teamType">队伍类型</param>
        public static int GetSkill(this Player self, int slot, int teamType)
        {
            List<int> ids = self.GetSkillSlots(teamType);

            // Slots beyond the stored list read as 0 (empty), so callers need not know how far the
            // list was padded.
            if (ids != null && ids.Count > slot)
            {
                return ids[slot];
            }
            return 0;
        }

        #region Slots 
        /// <summary>
        /// 获取技能 
        /// </summary>
        /// <param name="self"></param>
        /// <param name="teamType">队伍类型</param>
        public static List<int> GetSkillSlots(this Player self, int teamType)
        {
            // Reading has a side effect: it creates an empty container if none exists.
            if (self.Profile.SkillSlotsData == null)
            {
                self.Profile.SkillSlotsData = new DData();
            }

            if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
            {
                teamType = (int)TeamType.Main;
            }

            // Callers always get a list, never null: empty for a missing key or an unreadable
            // list.
            if (self.Profile.SkillSlotsData.ContainsKey(teamType.ToString()))
            {   //队伍可多带技能 类型区分
                List<int> ids = self.Profile.SkillSlotsData.QueryIntList(teamType.ToString());
                if (ids == null)
                {
                    return new List<int>();
                }
                // A copy is returned, so callers may modify it without changing the profile;
                // persisting needs SetSlotSkill.
                return new List<int>(ids);
            }
            else
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// Takes a team number, not a type. Removal happens only for multi-skill-mutex teams,
        /// because other teams resolve to the Main key and deleting for them would wipe Main's
        /// list.
        /// </summary>
        public static void DelSkillSlots(this Role self, int teamNo)
        {
            TeamType teamId = TeamConfig.GetTeamType(teamNo);
            if (TeamConfig.IsMultiSkillMutex(teamId))
            {
                DData data = self.Profile.SkillSlotsData;
                if (data != null)
                {
                    data.Remove(((int)teamId).ToString());
                    self.Profile.SkillSlotsData = data;
                }
            }
        }

        /// <summary>
        /// Validates placing a shape skill. Checks run in this order: the skill is owned, the slot
        /// is below the unlocked count, the slot is below a positive CastleSkill cap, and no other
        /// team in the mutex group carries the skill. Null means allowed.
        /// </summary>
        public static string CheckSetShapeSkill(this Player self, int slot, int skillId, int teamType)
        {
            if (self.GetShapeSkillLevel(skillId) <= 0)
            {
                return "ArkLab_SkillLock";
            }

            int unlockAmount = self.GetShapeUnlockSlot();
            // slot is 0-based, so with 3 unlocked slots only 0..2 pass; slot 3 returns
            // "ArkLab_Slot_Lock".
            if (unlockAmount <= slot)
            {
                return "ArkLab_Slot_Lock";
            }


            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
            // With no team config, the cap and mutex checks are skipped.
            if (teamConfig != null)
            {
                if (teamConfig.CastleSkill > 0 && teamConfig.CastleSkill <= slot)
                {
                    return "ArkLab_Slot_Limit";
                }

                //队伍如果跟其他组技能互斥
                if (teamConfig.SkillMutex && self.CheckSkillSlotsMutex(teamType, skillId))
                {
                    return "ArkLab_Slot_Mutex";
                }
            }


            return null;
        }


        //同组队伍不能带相同技能
        public static bool CheckSkillSlotsMutex(this Player self, int teamType, int skillId)
        {
            // The config is resolved through TeamConfig.GetTeam. Only teams flagged SkillMutex are
            // checked against the other members of their config group.
            int id = TeamConfig.GetTeam((TeamType)teamType);

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig(id);
            if (teamConfig != null && teamConfig.SkillMutex)
            {
                List<RoleTeamConfig> teamConfigs = RoleTeamConfigCategory.Instance.GetConfigs(teamConfig.Group);
                if (teamConfigs != null)
                {
                    foreach (RoleTeamConfig config in teamConfigs)
                    {
                        // The team itself is skipped, so re-placing a skill it already carries is
                        // not a conflict.
                        if (config.Id == id)
                        {
                            continue;
                        }

                        // Group members that are not multi-skill-mutex resolve to the Main list
                        // inside GetSkillSlots.
                        List<int> list1 = self.GetSkillSlots((int)config.TeamType);
                        if (list1.Contains(skillId))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        ///  *技能互换用  
        //  检查skillId 是否是需要检查队伍
        // 是则返回true 否则返回 false
        /// </summary>
        public static bool CheckSkillIsConfig(this Player self, int teamType, int skillId)
        {
            // Unlike the mutex check, this includes the team's own list. It reports whether the
            // skill is carried anywhere in the group when the team is SkillMutex with a configured
            // group; otherwise it checks only the team's own list.
            int id = TeamConfig.GetTeam((TeamType)teamType);

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig(id);
            if (teamConfig != null && teamConfig.SkillMutex)
            {
                List<RoleTeamConfig> teamConfigs = RoleTeamConfigCategory.Instance.GetConfigs(teamConfig.Group);
                if (teamConfigs != null)
                {
                    foreach (RoleTeamConfig config in teamConfigs)
                    {
                        List<int> list1 = self.GetSkillSlots((int)config.TeamType);
                        if (list1.Contains(skillId))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            // Reached when the team config is missing, not SkillMutex, or has no group list.
            List<int> skillSlots = self.GetSkillSlots(teamType);
            if (skillSlots == null)
            {
                return false;
            }
            return skillSlots.Contains(skillId);
        }
        #endregion
        #endregion

        #region CollectionManager 

        /// <summary>
        /// 获取当前藏品池Id
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static int GetCollectionPool(this Player self)
        {
            // A stored "cp" value above 0 overrides the pool. Otherwise the pool is chosen from
            // the server day and the current game time.
            int value = self.Profile.GetInt("cp");
            return value <= 0 ? self.GetCollectionPoolConfig().Id : value;
        }

        /// <summary>
        /// 获取当前藏品池配置
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static RemnantPoolConfig GetCollectionPoolConfig(this Player self)
        {
            return RemnantPoolConfigCategory.Instance.GetPoolConfig(self.Daily.ServerDay, DateMgr.Game.Now);
        }

        /// <summary>
        /// 获取技能
        /// </summary>
        /// <param name="self"></param>
        /// <param name="skill">技能Id</param>
        /// <param name="teamType">队伍类型</param>
        /// <returns></returns>
        public static int GetCollectionSkillSlot(this Player self, int skill, int teamType)
        {
            // Collection counterpart of GetSkillSlot: the 0-based slot of the skill, or -1.
            List<int> ids = self.GetCollectionSkills(teamType);
            return ids != null ? ids.IndexOf(skill) : -1;
        }
        #region Slots
        /// <summary>
        /// 获取当前装备中的技能
        /// </summary>
        /// <param name="self"></param>
        /// <param name="slot">格子下标 从 0 开始计数</param>
        /// <param name="teamType">队伍类型</param>
        public static int GetCollectionSkill(this Player self, int slot, int teamType)
        {
            List<int> ids = self.GetCollectionSkills(teamType);

            if (ids != null && ids.Count > slot)
            {
                return ids[slot];
            }
            return 0;
        }


        /// <summary>
        /// 替换成新技能 并保存
        /// </summary> 
        /// <param name="slot">格子下标 从 0 开始计数</param>
        /// <param name="skill">技能Id</param>
        /// <param name="teamType">队伍类型</param>
        public static void SetCollectionSkill(this Player self, int slot, int skill, int teamType)
        {
            // Mirrors SetSlotSkill on CollectionSkillsData: lazy creation, the Main-key fallback,
            // and zero padding up to slot.
            if (self.Profile.CollectionSkillsData == null)
            {
                self.Profile.CollectionSkillsData = new DData();
            }

            if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
            {
                teamType = (int)TeamType.Main;
            }

            List<int> ids;
            if (self.Profile.CollectionSkillsData.ContainsKey(teamType.ToString()))
            {   //队伍可多带技能 类型区分
                ids = self.Profile.CollectionSkillsData.QueryIntList(teamType.ToString());
                if (ids == null)
                {
                    ids = new List<int>();
                }
            }
            else
            {
                ids = new List<int>();
            }

            // Example: stored [12] with slot 2 becomes [12, 0, skill].
            for (int i = ids.Count; i <= slot; i++)
            {
                ids.Add(0);
            }
            ids[slot] = skill;

            self.Profile.CollectionSkillsData.Set(teamType.ToString(), ids);
            self.Profile.CollectionSkillsData = self.Profile.CollectionSkillsData;
        }


        /// <summary>
        /// Same search as GetFreeSlot, but the unlocked count comes from collect value thresholds
        /// and the cap from CollectSkill.
        /// </summary>
        public static int GetCollectionFreeSlot(this Player self, int teamType)
        {
            int unlockAmount = self.GetCollectUnlockSlot();
            List<int> ids = self.GetCollectionSkills(teamType);

            if (ids == null)
            {
                if (unlockAmount <= 0)
                {
                    return -1;
                }
                return 0;
            }

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);

            // For example, 4 slots reached by collect value with CollectSkill 2 leaves 2 usable
            // slots.
            if (teamConfig != null && teamConfig.CollectSkill > 0 && teamConfig.CollectSkill < unlockAmount)
            {
                unlockAmount = teamConfig.CollectSkill;
            }

            int length = System.Math.Min(unlockAmount, ids.Count);
            for (int i = 0; i < length; i++)
            {
                if (ids[i] <= 0)
                {
                    return i;
                }
            }

            if (ids.Count < unlockAmount)
            {
                return ids.Count;
            }
            return -1;
        }

        //是否可以放藏品
        public static bool CheckEmptyCollectionSlot(this Player self, int teamType)
        {
            // Returns true in exactly the cases where GetCollectionFreeSlot returns an index.
            int unlockAmount = self.GetCollectUnlockSlot();
            List<int> ids = self.GetCollectionSkills(teamType);

            if (ids == null)
            {
                return unlockAmount > 0;
            }

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);

            if (teamConfig != null && teamConfig.CollectSkill > 0 && teamConfig.CollectSkill < unlockAmount)
            {
                unlockAmount = teamConfig.CollectSkill;
            }

            //技能槽没满 有空
            if (ids.Count < unlockAmount)
            {
                return true;
            }

            //检查原来技能中是不是有空的
            int length = System.Math.Min(unlockAmount, ids.Count);
            for (int i = 0, end = length; i < end; i++)
            {
                if (ids[i] <= 0)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// 获取 技能等级
        /// </summary> 
        /// <param name="self"></param>
        /// <param name="skillId">技能Id</param>
        /// <returns>技能乘以器等级</returns>
        public static int GetCollectionSkillLevel(this Player self, int skillId)
        {
            // A collection skill's level is the star level of its collection group; 0 or less
            // means locked for CheckSetCollectionSkill.
            int group = CollectionGroupConfigCategory.Instance.GetSkillGroup(skillId);
            return self.GetCollectionGroupStar(group);
        }

        public static int GetCollectionGroupStar(this Player player, int group)
        {
            return player.Profile.GetCollectionGroupLevel(group);
        }

        /// <summary>
        /// Same check order as CheckSetShapeSkill, using collection keys, the collect unlock count
        /// and the CollectSkill cap.
        /// </summary>
        public static string CheckSetCollectionSkill(this Player self, int slot, int skillId, int teamType)
        {
            if (self.GetCollectionSkillLevel(skillId) <= 0)
            {
                return "Collection_SkillLock";
            }

            int unlockAmount = self.GetCollectUnlockSlot();
            // slot is 0-based: with 2 unlocked slots, slot 2 returns "Collection_Slot_Lock".
            if (unlockAmount <= slot)
            {
                return "Collection_Slot_Lock";
            }


            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
            if (teamConfig != null)
            {
                if (teamConfig.CollectSkill > 0 && teamConfig.CollectSkill <= slot)
                {
                    return "Collection_Slot_Limit";
                }

                //队伍如果跟其他组技能互斥
                if (teamConfig.SkillMutex && self.CheckCollectionSkillSlotsMutex(teamType, skillId))
                {
                    return "Collection_Slot_Mutex";
                }
            }


            return null;
        }


        //获取 队伍带的技能
        public static List<int> GetCollectionSkills(this Player self, int teamType)
        {
            // As with shape slots, reading creates the container if missing and returns a copy,
            // never null.
            if (self.Profile.CollectionSkillsData == null)
            {
                self.Profile.CollectionSkillsData = new DData();
            }

            if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
            {
                teamType = (int)TeamType.Main;
            }

            if (self.Profile.CollectionSkillsData.ContainsKey(teamType.ToString()))
            {   //队伍可多带技能 类型区分
                List<int> ids = self.Profile.CollectionSkillsData.QueryIntList(teamType.ToString());
                if (ids == null)
                {
                    return new List<int>();
                }
                return new List<int>(ids);
            }
            else
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// Removes only a multi-skill-mutex team's own entry; other teams share the Main list,
        /// which is left intact.
        /// </summary>
        public static void DelCollectionsSkills(this Role self, int teamNo)
        {
            TeamType teamId = TeamConfig.GetTeamType(teamNo);
            if (TeamConfig.IsMultiSkillMutex(teamId))
            {
                DData data = self.Profile.CollectionSkillsData;
                if (data != null)
                {
                    data.Remove(((int)teamId).ToString());
                    self.Profile.CollectionSkillsData = data;
                }
            }
        }


        //同组队伍不能带相同技能
        public static bool CheckCollectionSkillSlotsMutex(this Player self, int teamType, int skillId)
        {
            // Looks for the skill in the other teams of the same mutex group, skipping this team
            // so re-placing a skill is not a conflict.
            int id = TeamConfig.GetTeam((TeamType)teamType);

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig(id);
            if (teamConfig != null && teamConfig.SkillMutex)
            {
                List<RoleTeamConfig> teamConfigs = RoleTeamConfigCategory.Instance.GetConfigs(teamConfig.Group);
                if (teamConfigs != null)
                {
                    foreach (RoleTeamConfig config in teamConfigs)
                    {
                        if (config.Id == id)
                        {
                            continue;
                        }

                        List<int> list1 = self.GetCollectionSkills((int)config.TeamType);
                        if (list1.Contains(skillId))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// *技能互换用  
        //  检查skillId 是否是需要检查队伍
        // 是则返回true 否则返回 false
        /// </summary>
        public static bool CheckCollectionSkillIsConfig(this Player self, int teamType, int skillId)
        {
            // Includes this team in the group scan; with no mutex group configured, checks only
            // this team's own collection list.
            int id = TeamConfig.GetTeam((TeamType)teamType);

            RoleTeamConfig teamConfig = RoleTeamConfigCategory.Instance.GetConfig(id);
            if (teamConfig != null && teamConfig.SkillMutex)
            {
                List<RoleTeamConfig> teamConfigs = RoleTeamConfigCategory.Instance.GetConfigs(teamConfig.Group);
                if (teamConfigs != null)
                {
                    foreach (RoleTeamConfig config in teamConfigs)
                    {
                        List<int> list1 = self.GetCollectionSkills((int)config.TeamType);
                        if (list1.Contains(skillId))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            List<int> skillSlots = self.GetCollectionSkills(teamType);
            if (skillSlots == null)
            {
                return false;
            }
            return skillSlots.Contains(skillId);
        }
        #endregion
        #endregion

        #region RewardBoard
        /// <summary>
        /// The cap is 20000 plus a flat profit bonus, for example 20000 + 5000 = 25000.
        /// </summary>
        public static int GetMaxRewardBoardPoints(this Player self) => 20000
            + self.GetProfitInt("RewardBoardMaxPoints");
        /// <summary>
        /// Current energy points over the cap, clamped to [0, 1]: 30000 points against 25000 gives
        /// 1, and 12500 gives 0.5.
        /// </summary>
        public static float GetRewardBoardPointsPercent(this Player self) => UnityEngine.Mathf.Clamp01(self.GetItemNum((int)ItemId.ENERGY_POINTS) * 1.0f / self.GetMaxRewardBoardPoints());
        public static int GetRewardBoardTaskCount(this Player self) => 6;
        public static int GetRewardBoardRefreshCount(this Player self) => 1;
        #endregion

        #region DiamondAdventure
        /// <summary>
        /// The feature must be unlocked first. With checkHour, it also needs the game hour to be 12
        /// or later. Finally, today's day of week must appear in DiamondAdventureStartDay.
        /// </summary>
        public static bool IsOpenDiamondAdventure(this Player self, bool checkHour = true)
        {
            if (!self.IsUnlock((int)UmengId.DiamondAdventure))
            {
                return false;
            }
            else if (checkHour)
            {
                //当前小时>=12点
                int currentHour = DateMgr.Game.GetHourOfDay();
                if (currentHour < 12) return false;
            }
            //判斷今天是周幾
            int currentDayOfWeek = DateMgr.Game.GetDayOfWeek();
            foreach (var day in CommonConfig.DiamondAdventureStartDay)
            {
                if (currentDayOfWeek == day)
                    return true;
            }
            return false;
        }
        public static string CanDiamondAdvEvent(this Player self, int eventId)
        {
            // This always applies the noon gate, since IsOpenDiamondAdventure is called with its
            // default.
            if (!self.IsOpenDiamondAdventure())
            {
                return "Activity_NoOpen";
            }
            var level = self.DiamondAdventure.Level;
            var node = self.DiamondAdventure.InNode;
            // 使用第一个下一楼层数据 检查
            DiamondAdventureDataConfig nextFirst = DiamondAdventureDataConfigCategory.Instance.GetConfig(level + 1, node);
            if (nextFirst == null)
            {
                return "Unknow_Error";
            }
            else if (self.DiamondAdventure.State == 1)
            {
                return "Unknow_Error";
            }
            //永远只判断到位置选择（探索、营地）
            else if (nextFirst.EventType != eventId)
            {
                return "Unknow_Error";
            }
            return null;
        }

        #endregion
        #region Item

        #region HasItem
        /// <summary>
        /// 根据iid获取盒子+装备
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        /// <returns></returns>
        public static ItemEns GetItemOrEquip(this Player self, long iid)
        {
            return self.Role.GetItemOrEquip(iid);
        }

        /// <summary>
        /// 根据iid找物品(盒子)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        /// <returns></returns>
        public static ItemEns GetItem(this Player self, long iid)
        {
            return self.Role.GetItem(iid);
        }

        /// <summary>
        /// 获取装备(包括角色已装备的)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        /// <returns></returns>
        public static EquipEns GetEquip(this Player self, long iid)
        {
            // The bag is searched first and then the worn equipment; the cast gives both operands
            // of ?? a common type.
            return (EquipEns)self.Role.GetEquip(iid) ?? self.Role.GetHeroEquip(iid);
        }

        /// <summary>
        /// 获取背包装备
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        /// <returns></returns>
        public static EquipEns GetBagEquip(this Player self, long iid)
        {
            return self.Role.GetEquip(iid);
        }

        /// <summary>
        /// 获取角色装备(已装备的)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        /// <returns></returns>
        public static HeroEquipEns GetHeroEquip(this Player self, long iid)
        {
            return self.Role.GetHeroEquip(iid);
        }

        /// <summary>
        /// 获取单位共鸣装备(没佩戴的)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitIID"></param>
        /// <param name="eType"></param>
        /// <returns></returns>
        public static HeroEquipEns GetUnitResonanceEquip(this Player self, long unitIID, EquipType eType)
        {
            // Builds a generated equipment item for a unit from the shared resonance info for that
            // slot type. Gold or better takes the item from the unit's equip group that matches
            // eType. Red or better, but below Gold, takes the default Red-tier item. Anything
            // lower returns null.
            HeroEquipEns resEquip = null;
            var equipInfo = self.ResonanceInfo.GetEquipInfo(eType);
            if (equipInfo.Quality.IsQualityGreaterOrEqual(Quality.Gold))
            {
                var groupId = self.ResonanceInfo.GetEquipGroup(eType, unitIID);
                var groupCategory = EquipGroupSkillConfigCategory.Instance.Get(groupId);
                var eItems = groupCategory.GetItems();
                // Picks the first group item whose configured equip type matches the requested
                // slot.
                var idx = eItems.Find(x => CompareUtil.Is(ItemConfigCategory.Instance.GetEquipType(x), eType));
                resEquip = EquipEnsExtension.GenerateResonanceEquip(unitIID, idx);
            }
            else if (equipInfo.Quality.IsQualityGreaterOrEqual((int)Quality.Red))
            {
                // Log base 2 turns a power-of-two EquipType into a position; for example, a type
                // value of 4 gives 2.
                var resIdx = ItemConfigCategory.Instance.GetHeroEquip((int)Math.Log((int)eType, 2), (Quality)equipInfo.Quality);
                resEquip = EquipEnsExtension.GenerateResonanceEquip(unitIID, resIdx);
            }
            // The generated item copies level, star, awake and slevel from the resonance info, so
            // it reflects the resonance progress, not any owned item.
            if (resEquip != null)
            {
                resEquip.Level = equipInfo.Level;
                resEquip.Star = equipInfo.Star;
                resEquip.Awake = equipInfo.Awake;
                resEquip.SLevel = equipInfo.SLevel;
            }
            return resEquip;
        }

        /// <summary>
        ///  根据Id 获取圣物
        /// </summary>
        /// <param name="self"></param>
        /// <param name="id">圣物Id</param>
        /// <returns></returns>
        public static HolyItemEns GetHolyItem(this Player self, int id)
        {
            // The numeric id is looked up by its string form, the same way as the iid overload.
            return self.Role.GetHolyItem(id.ToString());
        }

        /// <summary>
        /// 根据iid 获取圣物
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid">圣物iid</param>
        /// <returns></returns>
        public static HolyItemEns GetHolyItem(this Player self, string iid)
        {
            return self.Role.GetHolyItem(iid);
        }

        /// <summary>
        /// 根据iid 获取个数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        /// <returns></returns>
        public static int GetItemNumByIID(this Player self, long iid)
        {
            return self.Role.GetItemNumByIID(iid);
        }

        /// <summary>
        /// 根据Iid 获取
        /// </summary>
        /// <param name="self"></param>
        /// <param name="iid"></param>
        public static int GetItemOrEquipNumByIID(this Player self, long iid)
        {
            return self.Role.GetItemOrEquipNumByIID(iid);
        }

        /// <summary>
        /// 根据ClassId 获取 个数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="classId">金币、钻石、建筑经验在player身上，不在items身上</param>
        /// <returns></returns>
        public static long GetItemNum(this Player self, int classId)
        {
            switch (classId)
            {
                case (int)ItemId.GOLD: return self.Profile.Gold;
                case (int)ItemId.DIAMOND: return self.Profile.Diamond;
                case (int)ItemId.UNIT_EXP: return self.Profile.UnitExp;
                default: return self.Role.GetItemNum(classId);
            }
        }

        /// <summary>
        ///  根据道具类型获取相应道具
        /// </summary>
        /// <param name="self"></param>
        /// <param name="itemType">道具类型</param>
        /// <param name="itemId">如果道具为物品 需要传 itemId itemId=itemClassId</param>
        public static long GetItemNumByType(this Player self, ItemType itemType, int itemId = 0)
        {
            // Diamond, gold and unit exp are read from Profile whatever itemId is passed; only
            // other types use itemId.
            switch (itemType)
            {
                case ItemType.Propert: //钻石
                    return self.Profile.Diamond;
                case ItemType.Good:  //金币
                    return self.Profile.Gold;
                case ItemType.UnitExp:  //人壳经验
                    return self.Profile.UnitExp;
                default:
                    return self.Role.GetItemNum(itemId);
            }
        }

        public static bool CheckBagAmount(this Player self, int itemId, int amount)
        {
            // A null result from CheckBonus means the role can take the given amount.
            return self.Role.CheckBonus(itemId, amount) == null;
        }
        #endregion

        public static bool CheckBoxAvailable(this Player self)
        {
            // Returns true as soon as any box in GolinBoxList can be made from owned chips. For
            // example, a ChipNum of 10 with 25 chips gives 2 boxes, so true.
            var boxes = BoxConfigCategory.Instance?.GolinBoxList;
            if (boxes == null || boxes.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < boxes.Count; i++)
            {
                var boxCfg = boxes[i];
                // Null entries in the box list are skipped.
                if (boxCfg == null)
                    continue;
                long chipNum = self.GetItemNum(boxCfg.ChipId);
                var reboxNum = chipNum / boxCfg.ChipNum;
                if (reboxNum > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static int GetQuickCompleteDiamond(this Player self, long finishTime, int newTime)
        {
            if (newTime >= finishTime)
            {
                return 0;
            }
            // The difference is divided by 60 with integer division, and the remainder is dropped:
            // 1500 gives 25, but 59 gives 0.
            var amountTime = (int)(finishTime - newTime) / 60;//当前时间到finishTime时间的剩余时间，可以计算出来付费
            var minute = CommonConfig.QuickCompleteDiamond[0];//多少分钟
            var diamond = CommonConfig.QuickCompleteDiamond[1];//多少钻石
            int resPrice = 0;
            // Whole blocks are charged, and any partial block is charged as a full one. With
            // config [10, 5] and 25 remaining, 2 × 5 + 5 gives 15.
            resPrice += (amountTime / minute) * diamond;
            resPrice += (amountTime) % minute != 0 ? diamond : 0;
            return resPrice;
        }

        /// <summary>
        /// 计算现在立刻完成(当前时间与finishTime时间)，需要的钻石数量， 并检查钻石是否够
        /// </summary>
        /// <returns></returns>
        public static bool CheckQuickCompleteDiamond(this Player self, long finishTime, int newTime)
        {
            // A price of 0 means the task is already finished or under one unit from done; that
            // returns false, not true.
            long diamond = self.GetQuickCompleteDiamond(finishTime, newTime);
            if (diamond == 0)
            {
                return false;
            }
            return self.Profile.Diamond >= diamond;
        }

        /// <summary>
        /// 获取单位圣物等级 没有返回 -1
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static int GetHolyItemLevel(this Player self, int unitId)
        {
            // When resonance covers the unit, its level comes from the resonance info, and -1 is
            // returned if the unit has no holy slot. Otherwise the owned holy item keyed by unitId
            // gives the level, or -1 if none exists.
            if (self.ResonanceInfo.CheckHolyItem(unitId))
            {
                int holySlot = self.ResonanceInfo.GetHolySlot(unitId);
                if (holySlot >= 0)
                {
                    return self.ResonanceInfo.GetHolyLevel();
                }
                return -1;
            }

            HolyItemEns holyItem = self.GetHolyItem(unitId.ToString());
            return holyItem != null ? holyItem.Level : -1;
        }
        #endregion

        #region ProfitMgr
        /// <summary>
        /// 获取各种收益、消耗
        /// </summary>
        /// <param name="self"></param>
        /// <param name="value"></param>
        /// <param name="up">加 true 减 false 获取相应buff</param>
        /// <param name="attr"></param>
        /// <returns></returns>
        public static long GetProfit(this Player self, long value, bool up, string attr) => self.Role.GetProfit(value, up, attr);
        /// <summary>
        /// The Player overloads forward to the Role's ProfitData, so both give the same results.
        /// </summary>
        public static int GetProfit(this Player self, int value, bool up, string attr) => self.Role.GetProfit(value, up, attr);
        public static bool GetProfit(this Player self, ref int value, bool up, string attr) => self.Role.GetProfit(ref value, up, attr);
        public static int GetProfit(this Player self, int value, bool up, string attr, string attr2) => self.Role.GetProfit(value, up, attr, attr2);
        public static bool GetProfit(this Player self, ref int value, bool up, string attr, string attr2) => self.Role.GetProfit(ref value, up, attr, attr2);
        /// <summary>
        /// 获取各种收益、消耗
        /// </summary>
        /// <param name="self"></param>
        /// <param name="attr"></param>
        /// <returns></returns>
        public static Fix64 GetProfit(this Player self, string attr) => self.Role.GetProfit(attr);
        public static Fix64 GetProfit(this Player self, string attr, string attr2) => self.Role.GetProfit(attr, attr2);

        public static int GetProfitInt(this Player self, string attr) => self.Role.GetProfitInt(attr);
        public static int GetProfitInt(this Player self, int value, bool up, string attr) => self.Role.GetProfitInt(value, up, attr);

        /// <summary>
        /// 是否收益有加成
        /// </summary> 
        public static bool HasProfit(this Player self, string attr) => self.Role.HasProfit(attr);

        /// <summary>
        /// This overload multiplies in float and truncates toward zero on the cast. With rate 0.2
        /// and value 100, up gives 120 and down gives 80. A zero rate returns the value unchanged.
        /// </summary>
        public static long GetProfit(this Role self, long value, bool up, string attr)
        {
            Fix64 rate = self.ProfitData.GetAttr(attr);
            if (rate != Fix64.zero)
            {
                return (long)(up ? (1f + rate.flt_value) * value : (1f - rate.flt_value) * value);
            }
            return value;
        }

        /// <summary>
        /// Same scaling in Fix64 before taking int_value. A rate of 0.5 on 30 gives 45 up and 15
        /// down.
        /// </summary>
        public static int GetProfit(this Role self, int value, bool up, string attr)
        {
            Fix64 rate = self.ProfitData.GetAttr(attr);
            if (rate != Fix64.zero)
            {
                return up ? ((1 + rate) * value).int_value : ((1 - rate) * value).int_value;
            }
            return value;
        }

        /// <summary>
        /// Scales in place and reports whether any rate applied, so callers can tell "unchanged"
        /// from "scaled to the same value".
        /// </summary>
        public static bool GetProfit(this Role self, ref int value, bool up, string attr)
        {
            Fix64 rate = self.ProfitData.GetAttr(attr);
            if (rate != Fix64.zero)
            {
                value = up ? ((1 + rate) * value).int_value : ((1 - rate) * value).int_value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 只获取加成部分
        /// </summary>
        public static int GetProfit(this Role self, int value, string attr)
        {
            Fix64 rate = self.ProfitData.GetAttr(attr);
            if (rate != Fix64.zero)
            {
                // Only the bonus is returned: rate 0.25 on 200 gives 50, and no rate gives 0.
                return (rate * value).int_value;
            }
            return 0;
        }

        public static int GetProfit(this Role self, int value, bool up, string attr, string attr2)
        {
            // The two attributes' rates are added before scaling: 0.1 + 0.15 on 100 gives 125 up.
            Fix64 rate = self.ProfitData.GetAttr(attr) + self.ProfitData.GetAttr(attr2);
            if (rate != Fix64.zero)
            {
                return up ? ((1 + rate) * value).int_value : ((1 - rate) * value).int_value;
            }
            return value;
        }

        public static bool GetProfit(this Role self, ref int value, bool up, string attr, string attr2)
        {
            Fix64 rate = self.ProfitData.GetAttr(attr) + self.ProfitData.GetAttr(attr2);
            if (rate != Fix64.zero)
            {
                value = up ? ((1 + rate) * value).int_value : ((1 - rate) * value).int_value;
                return true;
            }
            return false;
        }

        public static Fix64 GetProfit(this Role self, string attr)
        {
            return self.ProfitData.GetAttr(attr);
        }

        public static Fix64 GetProfit(this Role self, string attr, string attr2)
        {
            return self.ProfitData.GetAttr(attr) + self.ProfitData.GetAttr(attr2);
        }

        public static int GetProfitInt(this Role self, string attr)
        {
            return self.ProfitData.GetIntAttr(attr);
        }

        public static int GetProfitInt(this Role self, int value, bool up, string attr)
        {
            // A flat integer amount is added or subtracted, and the result is floored at 0. For
            // example, 5 with an amount of 8 and up false gives 0.
            int amount = self.ProfitData.GetIntAttr(attr);
            if (amount != 0)
            {
                value = up ? value + amount : value - amount;
            }
            return value >= 0 ? value : 0;
        }

        public static bool HasProfit(this Role self, string attr)
        {
            // Only a positive integer attribute counts; zero or negative means no profit.
            return self.ProfitData.GetIntAttr(attr) > 0;
        }
        #endregion

        #region CommonAttr
        /// <summary>
        /// 相关角色属性
        /// </summary> 
        public static void AddGlobalAttrRecord(this Player self, GlobalAttrRequire subType, int value = 1, Action callback = null)
        {
            // Records the value first, then refreshes the dependent records and the collect
            // attributes for this subtype, so both see the updated count.
            self.AddRecord(RecordType.GlobalAttr, (int)subType, value, callback);
            self.RefreshRecordRelative(subType);
            //为了修正旧数据
            self.Role.CultivateData.RefreshCollectAttr(subType);
        }

        /// <summary>
        /// 相关角色属性
        /// </summary> 
        public static void SetGlobalAttrRecord(this Player self, GlobalAttrRequire subType, int value, Action callback = null)
        {
            // Same sequence as the Add version, except collect attributes are refreshed only when
            // CultivateData.Groups exists.
            self.SetRecord(RecordType.GlobalAttr, (int)subType, value, callback);
            self.RefreshRecordRelative(subType);
            if (self.Role.CultivateData.Groups != null)//为了修正旧数据
                self.Role.CultivateData.RefreshCollectAttr(subType);
        }
        #endregion
    }
}
