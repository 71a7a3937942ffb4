/*
 * Builds the data snapshots that describe a player's lineup, and the unit ID pools that draws pick
 * from. Draw pools come from config tables keyed by quality; they are merged across races where
 * needed and then filtered unit by unit. A team snapshot starts in GetTeamDb, which writes the
 * team part through BuildTeamData and then the account-wide part through BuildCommonData. That
 * order matters, because BuildCommonData reads the "team" entry back to collect dress data.
 * Mode-specific helpers rewrite slot infos or add equip data inside BuildTeamData, and the battle,
 * compare and poetry variants change a finished snapshot afterwards.
 */
using System;
using ETModel;
using System.Linq;
using System.Collections.Generic;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// 合并种族1和种族5的掉落池，返回<品质，List单位ID>
        /// </summary>
        public static Dictionary<int, List<int>> GetDimmingDrawPool(bool isUnlockLeader)
        {
            // The result holds fresh lists created by AddRaceDrawPool, so merging two races never
            // writes into the config lists that the races share.
            Dictionary<int, List<int>> pool = new Dictionary<int, List<int>>();
            // The leader flag picks between two config sets of the same shape: race, then quality,
            // then unit IDs. Indexing with 1 and 5 below throws KeyNotFoundException if the chosen
            // set lacks either race.
            Dictionary<int, Dictionary<int, List<int>>> raceConfigs = isUnlockLeader ? SingleComponent<DrawHelper>.Instance.RaceConfigs : SingleComponent<DrawHelper>.Instance.RaceGuardConfigs;

            AddRaceDrawPool(pool, raceConfigs[1]);//添加黑暗者格子池
            AddRaceDrawPool(pool, raceConfigs[5]);//添加贝露格子池
            return pool;
        }

        /// <summary>
        /// Appends every quality bucket of targetPool onto the bucket with the same key in pool.
        /// For example, pool {3:[a]} merged with {3:[b,c], 4:[d]} becomes {3:[a,b,c], 4:[d]}.
        /// Duplicate IDs are kept, and bucket order follows merge order.
        /// </summary>
        private static void AddRaceDrawPool(Dictionary<int, List<int>> pool, Dictionary<int, List<int>> targetPool)
        {
            foreach (var pair in targetPool)
            {
                // A new list is made for each unseen quality, so AddRange below never appends into
                // targetPool's own list.
                if (!pool.ContainsKey(pair.Key))
                {
                    pool[pair.Key] = new List<int>();
                }

                pool[pair.Key].AddRange(pair.Value);
            }
        }

        /// <summary>
        /// Returns the drawable unit IDs for one quality. When childType is 0, the IDs come from
        /// the general draw config; otherwise childType is read as a UnitRace. The IDs then pass a
        /// chain of filters, and the result is always a new list, empty when no source list was
        /// found.
        /// </summary>
        public static List<int> GetSoulStonePool(bool unlockLeader, int quality, int childType, ExDrawType exDrawType = ExDrawType.None, Player player = null)
        {

            List<int> drawPool = null;
            List<int> filterPool = new List<int>();
            if (childType == 0)
            {
                // Example: with unlockLeader false and quality 4, this reads GuardConfigs[4]. A
                // missing quality leaves drawPool null, and the method returns an empty list.
                Dictionary<int, List<int>> drawConfigs = unlockLeader ? SingleComponent<DrawHelper>.Instance.Configs : SingleComponent<DrawHelper>.Instance.GuardConfigs;
                if (drawConfigs.TryGetValue(quality, out var drawIds))
                {
                    drawPool = drawIds;
                }

                // Forcing the flag here turns off the Charger filter below for the general-config
                // path. Only race pools use the caller's flag to drop Charger units.
                unlockLeader = true;
            }
            else
            {
                var unitRace = (UnitRace)childType;
                // drawPool starts as the list GetUnitList returned, and is only read unless the
                // Dimming branch below swaps in a copy.
                var drawIds = UnitConfigCategory.Instance.GetUnitList(unitRace, (Quality)quality);
                drawPool = drawIds;

                // A Dimming draw on a race that does not count as Dimming also mixes in that
                // quality's Demigod and Darkin units. A race that is itself Demigod or Darkin gets
                // only the other list added, so its own units are not listed twice.
                if (exDrawType == ExDrawType.Dimming && !unitRace.IsUnitRaceEqual(UnitRace.Dimming))
                {
                    // This copy makes the AddRange calls below write into a new list rather than
                    // the one GetUnitList returned.
                    drawPool = new List<int>(drawIds);

                    if (unitRace != UnitRace.Demigod)
                    {
                        var demigods = UnitConfigCategory.Instance.GetUnitList(UnitRace.Demigod, (Quality)quality);
                        drawPool.AddRange(demigods);
                    }

                    if (unitRace != UnitRace.Darkin)
                    {
                        var darkins = UnitConfigCategory.Instance.GetUnitList(UnitRace.Darkin, (Quality)quality);
                        drawPool.AddRange(darkins);
                    }
                }
            }

            if (drawPool != null)
            {
                // The exclude set is fetched once before the loop, and a null set skips that
                // filter.
                var exclude = DrawUnitPropConfigCategory.Instance.GetExclude();

                // Filters run in order: unknown config, non-hero, excluded ID, draw-limited or
                // disabled for this player, Charger when the leader is locked, then exDrawType
                // mismatch. A unit is kept only if it passes all of them, and duplicates in
                // drawPool stay duplicated.
                for (var i = 0; i < drawPool.Count; i++)
                {
                    var unitId = drawPool[i];
                    var config = UnitConfigCategory.Instance.Get(unitId);
                    if (config == null)
                    {
                        continue;
                    }
                    //剔除小怪，npc
                    if (!config.IsHero)
                    {
                        continue;
                    }
                    //剔除排除ID
                    if (exclude != null && exclude.Contains(unitId))
                    {
                        continue;
                    }
                    //不能抽到的ID再屏蔽一次
                    if (config.IsLimitDraw || UnitConfigCategory.Instance.IsUnitDisable(unitId, player))
                    {
                        continue;
                    }
                    //剔除右礼官（唯一英雄，所有右礼官作为一个配置 不判断IID）
                    if (!unlockLeader && config.UnitType == UnitType.Charger)
                    {
                        continue;
                    }

                    // This is tested last, so for ExDrawType.None the result depends entirely on
                    // what IsMatchExDrawType returns.
                    if (!config.IsMatchExDrawType(exDrawType))
                    {
                        continue;
                    }

                    filterPool.Add(unitId);
                }
            }
            return filterPool;
        }
        /// <summary>
        /// 获取玩家种族得卡池配置数据
        /// </summary>
        /// <param name="self"></param>
        /// <param name="race">种族ID</param>
        /// <returns> 根据Quality分类的卡池数据 </returns>
        public static Dictionary<int, List<int>> GetDrawPool(this Role self, int race)
        {
            // Whether unit slot 201 is unlocked picks the leader or guard config set for the race
            // pool overload.
            return GetDrawPool(RoleExtension.IsSlotUnlock(self, 201), (UnitRace)race);
        }
        /// <summary>
        /// Team-number overloads map the number to a TeamType through TeamConfig. The Role
        /// overloads forward to the owning Player, so all of them end in the TeamType version
        /// below.
        /// </summary>
        public static DData GetTeamDb(this Player self, int teamNo)
        {
            var teamType = TeamConfig.GetTeamType(teamNo);
            return GetTeamDb(self, teamType);
        }

        public static DData GetTeamDb(this Role self, int teamNo)
        {
            var teamType = TeamConfig.GetTeamType(teamNo);
            return GetTeamDb(self.Player, teamType);
        }

        public static DData GetTeamDb(this Role self, TeamType teamType = TeamType.UnitCopyBoss)
        {
            return GetTeamDb(self.Player, teamType);
        }
        /// <summary>
        /// 玩家阵容信息
        /// </summary>
        public static DData GetTeamDb(this Player self, TeamType teamType = TeamType.UnitCopyBoss)
        {
            // The snapshot is keyed by ActorId. BuildTeamData must run before BuildCommonData,
            // because the latter looks up "team" to collect each slotted unit's dress.
            DData data = new DData("ActorId", self.ActorId);
            BuildTeamData(self, data, teamType);
            BuildCommonData(self, data, teamType);
            return data;
        }

        /// <summary>
        /// A lighter snapshot that holds only the team export and the unlocked slot list, with no
        /// equips, emblems or account-wide data.
        /// </summary>
        public static DData GetSimpleTeamDb(this Player self, TeamType teamType = TeamType.UnitCopyBoss)
        {
            DData data = new DData("ActorId", self.ActorId);
            BuildSimpleTeamData(self, data, teamType);
            return data;
        }

        /// <summary>
        /// Extends the full snapshot with hero-spirit achievement values for the current plan, only
        /// when unlock 155 is set.
        /// </summary>
        public static DData GetCompareTeamDb(this Player self, TeamType teamType = TeamType.UnitCopyBoss)
        {
            var teamDb = self.GetTeamDb(teamType);
            if (self.IsUnlock(155))
            {
                string key = "HeroSpirit";
                int plan = self.HeroSpiritInfo.Plan;
                // Key HeroSpirit_0 holds the plan's total. Each chapter with a positive value gets
                // its own key: chapter values {1:3, 2:0} write only HeroSpirit_1 = 3.
                teamDb.SetInt($"{key}_0", self.HeroSpiritContainer.GetTotalAchieve(plan));
                Dictionary<int, int> achieveDict = self.HeroSpiritContainer.GetChapterAchieveDict(plan);
                foreach (var pair in achieveDict)
                {
                    if (pair.Value > 0)
                    {
                        teamDb.SetInt($"{key}_{pair.Key}", pair.Value);
                    }
                }
            }
            return teamDb;
        }

        /// <summary>
        /// 生成列阵数据，NoCharge中会根据充值信息修改
        /// </summary>
        public static DData GetBattleTeamDb(this Player self, TeamType teamType, int battleType)
        {
            // The snapshot is built first, so FillBattleTeamDb sees a non-empty DData and can add
            // the battle-type buff.
            var db = self.GetTeamDb(teamType);
            self.FillBattleTeamDb(db, battleType);
            return db;
        }

        public static void FillBattleTeamDb(this Player self, DData teamData, int battleType)
        {
            // A null or empty snapshot is returned unchanged, and no buff key is added.
            if (teamData == null || teamData.Count <= 0)
            {
                return;
            }

            Fix64 chargeBuff2 = self.Role.GetChargeBuff2(battleType);
            // The key is written only for a positive buff, so readers must treat a missing
            // ChargeBuff2 as no buff.
            if (chargeBuff2 > 0)
            {
                teamData.SetFix64("ChargeBuff2", chargeBuff2);
            }
        }

        /// <summary>
        /// Writes three entries into data: "team" (the exported team plus slots, appointments and
        /// mode-specific extras), "Equips" and "Emblems". The last two cover only units currently
        /// placed in the team.
        /// </summary>
        private static void BuildTeamData(this Player self, DData data, TeamType teamType)
        {
            var team = self.GetTeam(teamType);
            // A linked team is followed one step only. Its slots and equips are exported, while
            // "TeamType" below still records the type that was requested.
            if (team.LinkTeam > 0)
            {
                team = self.GetTeam(team.LinkTeam);
            }
            DData teamDb = team.ExportInfos();

            teamDb.SetInt("TeamType", (int)teamType);

            // Lists every unit slot ID from config that this player has unlocked, in config order.
            List<int> slots = new List<int>();
            var unitSlots = UnitSlotConfigCategory.Instance.Values;
            foreach (var slot in unitSlots)
            {
                if (self.IsSlotUnlock(slot.Id))
                {
                    slots.Add(slot.Id);
                }
            }
            teamDb.Set("slots", slots);

            // Keys and Values of the same dictionary enumerate in matching order, so index i of
            // AppointKeys pairs with index i of AppointValues.
            teamDb.Set("AppointKeys", new List<int>(team.IID2Appoint.Keys));
            teamDb.Set("AppointValues", new List<long>(team.IID2Appoint.Values));

            DData rfsDb = team.ExportReinforcementsSet();

            // ReinforcementsSet is left out when empty rather than written as an empty DData.
            if (rfsDb.Count > 0) teamDb.Set("ReinforcementsSet", rfsDb);
            if (teamType == TeamType.Trial)
            {
                // For trials, each slotted unit gets a progress entry keyed by its IID string.
                // Units with no saved trial data default to HpP 100 with SkillP and HolyP -1.
                List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
                DData trialData = new DData();
                foreach (var slotinfo in slotInfos)
                {
                    var pd = self.Trial.PlayerData.QueryData(slotinfo.QueryLong("IID", 0).ToString());
                    if (pd != null)
                    {
                        trialData.Set(slotinfo.QueryLong("IID", 0).ToString(), new DData("HpP", pd.QueryInt("HpP", 0), "SkillP", pd.QueryInt("SkillP", 0), "HolyP", pd.QueryInt("HolyP", 0)));
                    }
                    else
                    {
                        trialData.Set(slotinfo.QueryLong("IID", 0).ToString(), new DData("HpP", 100, "SkillP", -1, "HolyP", -1));
                    }
                }
                teamDb.Set("TrialData", trialData);

                DData equipHoly = new DData();
                // Only units that have a pub node entry get a BuildEquipHoly record. Each
                // EquipQulity value in turn becomes the hero equip ID for position t (1-based),
                // stored at allIds[t-1], alongside the shared trial equip level and holy item
                // level.
                foreach (var slotinfo in slotInfos)
                {
                    var stc = self.TrialNodeContainer.GetPubNodeEns(slotinfo.QueryLong("IID", 0));
                    if (stc != null)
                    {
                        int t = 1;
                        int[] allIds = new int[4];
                        foreach (var quality in self.Trial.EquipQulity)
                        {
                            int heroEquip = ItemConfigCategory.Instance.GetHeroEquip(t, (Quality)quality);
                            allIds[t - 1] = heroEquip;
                            t++;
                        }

                        equipHoly.Set(slotinfo.QueryLong("IID", 0).ToString(), new DData("Eq", allIds, "El", self.Trial.EquipLevel, "Hl", self.Trial.HolyItemLv));

                    }
                }
                teamDb.Set("BuildEquipHoly", equipHoly);
                teamDb.Set("Remains", self.Trial.Remains);

                teamDb.Set("RemainsWin", self.Trial.RemainsWinData);

            }
            else if (teamType == TeamType.ThemeHero)
            {   
                // Theme type 15 supplies the holy item level. A missing theme counts as level 0,
                // and level 0 writes no key.
                Theme themeByType = self.Role.GetThemeByType(15);

                var holyItemLv = themeByType==null?0:themeByType.GetThemeHeroHolyItemLv();
                
                if (holyItemLv > 0)
                {
                    teamDb.Set("ThemeHeroHolyItemLv", holyItemLv);
                }
                
            }
            else if (teamType == TeamType.BossRise)
            {
                // Slot infos are rewritten before equip data is built, and both helpers read
                // SlotInfos back from teamDb.
                self.BuildBossRiseSlotInfos(teamDb);
                BuildBossRiseEquipDates(self, teamDb);
            }
            else if (teamType == TeamType.GodFallBattle1 ||
                teamType == TeamType.GodFallBattle2 ||
                teamType == TeamType.GodFallBattle3 ||
                teamType == TeamType.GodFallExterminate ||
                teamType == TeamType.GodFallExterminateSp)
            {
                // The five GodFall team types share one quality and level rewrite plus one equip
                // builder.
                self.BuildGodFallSlotInfos(teamDb);

                BuildGodFallEquipDates(self, teamDb);
            }
            else if (teamType == TeamType.ShapeTypeMaze)
            {
                BuildMazeBattleDate(self, teamDb);
            }

            // "team" is stored only after all mode-specific changes, so it always carries the
            // final slot infos.
            data.Set("team", teamDb);


            DData db = new DData();
            // IIDs are sorted ascending, so equips and emblems are added in a stable order
            // whatever the dictionary order is.
            List<long> ids = new List<long>(team.IID2Slot.Keys);
            ids.Sort();
            for (var i = 0; i < ids.Count; i++)
            {
                long iid = ids[i];
                UnitEns unit = self.GetUnit(iid);
                if (unit != null)
                {
                    List<long> equipIIDs = unit.GetEquipIIDs();
                    if (equipIIDs != null && equipIIDs.Count > 0)
                    {
                        for (var j = 0; j < equipIIDs.Count; j++)
                        {
                            var equipIID = equipIIDs[j];
                            // Non-positive equip IIDs mark empty equip positions and are skipped.
                            if (equipIID > 0)
                            {
                                HeroEquipEns equip = self.GetHeroEquip(equipIID);
                                if (equip == null)
                                {
                                    // An equip IID the player does not own is logged with the
                                    // unit's name and left out of the snapshot; the build still
                                    // goes on.
                                    Log.Error($"[{SingleComponent<UnitHelper>.Instance.GetUnitTopName(unit.UnitId)}]尝试获取未拥有的装备：{equipIID}");
                                }
                                else
                                {
                                    // Entries are keyed by the equip's Index.
                                    db.Add(equip.Index, DDataHelper.CopyData(equip.GetReadOnlyData()));
                                }
                            }
                        }
                    }
                }
            }

            data.Set("Equips", db);

            DData emblemsDb = new DData();
            for (var i = 0; i < ids.Count; i++)
            {
                long iid = ids[i];
                UnitEns unit = self.GetUnit(iid);
                if (unit != null)
                {
                    //卡牌纹章
                    for (var j = 0; j < 4; j++)
                    {
                        EmblemEns emblem = unit.GetEmblemEns(j);
                        if (emblem != null)
                        {
                            emblemsDb.Add(emblem.Index, DDataHelper.CopyData(emblem.GetReadOnlyData()));
                        }
                    }

                    //据点纹章
                    if (teamType == TeamType.ShapeTypeMaze && unit.Type == 12)
                    {
                        foreach (DData stationData in self.MazeInfo.UnitData.Values)
                        {
                            if (stationData.QueryInt("id", 0) == unit.UnitId)
                            {
                                for (int i1 = 0; i1 < 4; i1++)
                                {
                                    var emblemData = stationData.QueryData("s" + i1);

                                    if (emblemData != null)
                                    {
                                        DData copyEmblem = DDataHelper.CopyData(emblemData);
                                        copyEmblem.Set("er", iid);
                                        emblemsDb.Add(emblemData.QueryString("uid", null), copyEmblem);
                                    }
                                }
                            }
                        }

                    }
                }
            }

            data.Set("Emblems", emblemsDb);
        }
        /// <summary>
        /// 非队伍数据
        /// </summary>
        private static void BuildCommonData(this Player self, DData data, TeamType teamType)
        {
            // Account-wide data that does not depend on the team's contents, apart from the
            // per-type skill slots, charge buff and engram skills, and the dress lookup, which
            // reads "team" or "teams" already in data.
            data.Set("Name", self.Name);
            data.Set("Icon", self.Icon);
            data.Set("Frame", self.Frame);
            data.Set("Title", self.Title);
            data.Set("Dist", self.Figure.DistId);
            DData records = self.Role.DumpRecord(1501, 74, 1);
            data.Set("Records", records);
            data.Set("Thrones", DDataHelper.CopyData(self.Thrones.GetReadOnlyData()));
            data.Set("Shapes", DDataHelper.CopyData(self.ShapeContainer.GetReadOnlyData()));

            // ShapeLv and CollectionValue further down are forced to 0 while their unlocks (6 and
            // 7) are missing.
            data.Set("ShapeLv", self.IsUnlock(6) ? self.Profile.ArtisanLevel : 0);
            DData skills = new DData();
            // Shape skill slots and collection skills are merged into one "Skills" DData keyed by
            // RadixHelper.UID(skillId). Only skills with a positive level are added. The raw slot
            // lists are stored as well, under their own keys.
            var shapeSkillSlot = self.GetSkillSlots((int)teamType);
            if (shapeSkillSlot != null)
            {
                for (var j = 0; j < shapeSkillSlot.Count; j++)
                {
                    int skillId = shapeSkillSlot[j];
                    int level = self.GetShapeSkillLevel(skillId);
                    if (level > 0)
                    {
                        skills.Add(RadixHelper.UID(skillId), level);
                    }
                }
            }

            data.Set("SkillSlots", self.GetSkillSlots((int)teamType));
            List<int> collectionSkills = self.GetCollectionSkills((int)teamType);
            if (collectionSkills != null)
            {
                for (var j = 0; j < collectionSkills.Count; j++)
                {

                    int skillId = collectionSkills[j];
                    // A collection skill ID of 0 marks an empty slot and is skipped before the
                    // level lookup.
                    if (skillId != 0)
                    {
                        int level = self.GetCollectionSkillLevel(skillId);
                        if (level > 0)
                        {
                            skills.Add(RadixHelper.UID(skillId), level);
                        }
                    }
                }
            }
            data.Set("CollectionSkills", collectionSkills);
            data.Set("CollectionValue", self.IsUnlock(7) ? self.Profile.CollectValue : 0);
            data.Set("Skills", skills);

            // 物品羁绊、王座羁绊
            DData dataD = PlayerProfile.ShapeFetters.Dump(self.Profile, ShapeFetterConfigCategory.Instance.MaxId);
            data.Set("ShapeFetter", dataD);
            DData dataE = PlayerProfile.ThroneFetters.Dump(self.Profile, ThroneFetterConfigCategory.Instance.MaxId);
            data.Set("ThroneFetter", dataE);
            DData dataF = EngineTalentInfo.StarValue.Dump(self.EngineTalentInfo, EngineTalentConfigCategory.Instance.MaxId);
            data.Set("EngineTalent", dataF);
            data.Set("Collections", DDataHelper.CopyData(self.Collections.GetReadOnlyData()));
            data.Set("CollectionSt", DDataHelper.CopyData(self.CollectionStele.GetReadOnlyData()));

            DData dataG = PlayerProfile.CollectionGroups.Dump(self.Profile, CollectionGroupConfigCategory.Instance.MaxId);
            data.Set("CollectionGroups", dataG);

            DData dataH = PlayerProfile.CollectAttrFlagValue.Dump(self.Profile, CollectValueAttrConfigCategory.Instance.MaxId);
            data.Set("CollectionAttrs", dataH);

            data.Set("HolyItems", DDataHelper.CopyData(self.HolyItems.GetReadOnlyData()));
            data.Set("Zodiac", DDataHelper.CopyData(self.Zodiac.GetReadOnlyData()));

            //英雄绘卷等级
            DData heroPictureLv = new DData();
            // Only heroes with a non-zero value for record 1527 are listed, keyed by hero ID
            // string.
            foreach (var heroId in UnitConfigCategory.Instance.GetAllHero())
            {
                int lv = self.GetRecord(1527, heroId);
                if (lv != 0)
                {
                    heroPictureLv.Add(heroId.ToString(), lv);
                }
            }


            data.Set("HeroPictureLv", heroPictureLv);

            data.Set("OriginAltar", DDataHelper.CopyData(self.Role.OriginAltarInfo.GetReadOnlyData()));

            data.SetInt("Vip", self.Charge.Level);

            data.SetInt("Bless", self.Profile.BlessLevel);

            // Both buff values are written only when the first one is positive. A zero first value
            // leaves out ChargeDecBuff as well, even if it is non-zero.
            var chargeBuffs = self.Role.GetChargeBuff(teamType);
            if (chargeBuffs.Item1 > 0)
            {
                data.SetFix64("ChargeBuff", chargeBuffs.Item1);
                data.SetFix64("ChargeDecBuff", chargeBuffs.Item2);
            }

            DData partData = new DData();
            // One entry per unit returned for UnitType.Flag, mapping the unit ID string to its
            // quality.
            List<UnitEns> partsUnit = self.UnitContainer.GetOptimalParts(UnitType.Flag);
            for (var j = 0; j < partsUnit.Count; j++)
            {
                partData.Add(partsUnit[j].UnitId.ToString(), partsUnit[j].Quality);
            }

            data.Set("PartData", partData);

            data.SetInt("EngineLevel", self.Profile.EngineLevel);

            DData unitDress = new DData();
            // Snapshots from GetTeamDb hold a single "team". Data that instead holds "teams" is
            // scanned team by team, reading each entry's own "team" DData. Only slotted units with
            // a non-zero dress are recorded.
            if (data.ContainsKey("team"))
            {
                var list = data.Query<DData>("team")?.QueryDataList("SlotInfos", false);

                if (list != null)
                {
                    foreach (var item in list)
                    {
                        int unitId = item.QueryInt("UnitId", 0);
                        int dressID = self.Profile.GetDress(unitId);
                        if (dressID != 0)
                        {
                            unitDress.Add(unitId.ToString(), dressID);
                        }
                    }
                }
            }
            else if (data.ContainsKey("teams"))
            {

                var teams = data.QueryData("teams");

                foreach (var team in teams.Values)
                {
                    var list = (team as DData)?.QueryData("team")?.QueryDataList("SlotInfos", false);

                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            int unitId = item.QueryInt("UnitId", 0);
                            int dressID = self.Profile.GetDress(unitId);
                            if (dressID != 0)
                            {
                                unitDress.Add(unitId.ToString(), dressID);
                            }
                        }
                    }
                }
            }

            DData dressPlayerInfoDD = PlayerProfile.HaveDress.Dump(self.Profile, UnitDressConfigCategory.Instance.GetMaxSaveKey());
            data.Set("DressInfos", dressPlayerInfoDD);
            data.Set("DressData", unitDress);

            data.Set("HaveDressList", self.Profile.GetAllUnitDress());

            data.Set("AppellationList", self.Appellation.GetAllAdditive());
            data.Set("PlayerImageList", FigureItemConfigCategory.Instance.GetPlayerImage(self));

            data.Set("CastlePeakGod", self.CastlePeakInfo.God);

            //世界树等级
            data.Set("WorldTree", self.Profile.WorldTreeLevel);

            // The blocks below are gated on their own unlock IDs. A missing unlock leaves out the
            // keys completely rather than writing zeros.
            if (self.IsUnlock(164))
            {
                data.Set("EngramForgeDraw", self.EngramForgeInfo.ForgeLevel);//机甲锻造厂
                data.Set("EngramForge", self.EngramForgeInfo.BattleLevel);//机甲锻造厂
                data.Set("EngramForgeItems", self.EngramForgeInfo.GetEquipDatas());//机甲锻造厂
                data.Set("EngramForgeSkillItems", self.EngramForgeInfo.GetEquipSkillDatas(teamType));//机甲锻造厂 兼容光影
                DData customLevel =
                    EngramForgeInfo.CustomLevelValue.Dump(self.EngramForgeInfo, EngramForgeCustomConfigCategory.Instance.MaxId);
                data.Set("engramForgeCustom", customLevel);
            }

            if (self.IsUnlock(146))
            {
                data.Set("FishRodStar", self.FishingInfo.FishingRodStar);
                data.Set("FishRodLv",
                    self.FishingInfo
                        .FishingRodLevel);
                data.Set("FishLv",
                    self.FishingInfo
                        .FishingLevel);
                data.Set("Fishs", DDataHelper.CopyData(self.Fishs.GetReadOnlyData()));
            }

            if (self.IsUnlock(149))
            {
                data.Set("TitleLv", self.Figure.TitleLevel);
            }

            // Hero-spirit attributes and skills go in under "HeroSpirit" and "HeroSpiritSkill"
            // when unlock 155 is set.
            self.RefreshTeamHeroSpirit(data);

            if (self.IsUnlockResonance())
            {
                data.Set("resonance", DDataHelper.CopyData(self.ResonanceInfo.GetReadOnlyData()));
            }

            if (self.IsUnlock(147))
            {
                data.Set("Drones", DDataHelper.CopyData(self.Role.DroneContainer.GetReadOnlyData()));
            }
        }

        /// <summary>
        /// Adds the current plan's hero-spirit data to data. Attributes are kept only when
        /// non-negative, and each key is written only when it has at least one entry.
        /// </summary>
        private static void RefreshTeamHeroSpirit(this Player self, DData data)
        {
            if (!self.IsUnlock(155))
            {
                return;
            }

            string key = "HeroSpirit";
            int plan = self.HeroSpiritInfo.Plan;
            DData attrs = new DData();
            DData totalAttr = self.HeroSpiritContainer.GetTotalAttr(plan);
            var attrKeys = new List<string>(totalAttr.Keys);
            if (attrKeys.Count > 0)
            {
                foreach (string attrKey in attrKeys)
                {
                    Fix64 attrFix64 = totalAttr.QueryFix64(attrKey);
                    if (attrFix64 >= 0)
                    {
                        attrs.SetFix64(attrKey, attrFix64);
                    }
                }

                if (attrs.Count > 0)
                {
                    data.Set(key, attrs);
                }
            }

            List<int> skills = null;
            // Each chapter from 1 to MaxChapter has skill positions 1 and 2. Configs that are
            // missing or disabled, and skills with no star, are skipped.
            for (int i = 1; i <= HeroSpiritConfigCategory.Instance.MaxChapter; i++)
            {
                for (int j = 1; j <= 2; j++)
                {
                    HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.GetSkill(i, j);
                    if (config == null || config.Disable)
                    {
                        continue;
                    }

                    HeroSpiritEns ens = self.HeroSpiritContainer.GetEns(plan, config.Id);
                    var star = ens?.Star ?? 0;
                    if (star <= 0)
                    {
                        continue;
                    }

                    int skillId = config.GetSkillId();
                    // Stars above 1 add a digit to the ID: base skill 3012 at star 3 becomes
                    // 30123, while star 1 keeps 3012.
                    if (star > 1)
                    {
                        skillId = skillId * 10 + star;
                    }
                    skills ??= new List<int>();
                    skills.Add(skillId);
                }
            }

            if (skills != null)
            {
                data.Set(key + "Skill", skills);
            }
        }

        /// <summary>
        /// Callers here pass no number, so the team always comes from teamType. A positive no would
        /// try that team first and fall back to the type when none is found.
        /// </summary>
        private static void BuildSimpleTeamData(this Player self, DData data, TeamType teamType, int no = 0)
        {
            TeamEns? team = null;
            if (no > 0)
            {
                team = self.GetTeam(no);
            }
            if (team == null)
            {
                team = self.GetTeam(teamType);
            }
            // As in BuildTeamData, a link is followed one step.
            if (team.LinkTeam > 0)
            {
                team = self.GetTeam(team.LinkTeam);
            }
            DData teamDb = team.ExportInfos();

            List<int> slots = new List<int>();
            var unitSlots = UnitSlotConfigCategory.Instance.Values;
            foreach (var slot in unitSlots)
            {
                if (self.IsSlotUnlock(slot.Id))
                {
                    slots.Add(slot.Id);
                }
            }
            teamDb.Set("slots", slots);

            data.Set("team", teamDb);
        }

        /// <summary>
        /// Rebuilds SlotInfos in the same order and keeps every entry. Only heroes whose unit
        /// config has Quality 3 are changed, and those entries are edited in place.
        /// </summary>
        private static void BuildBossRiseSlotInfos(this Player self, DData teamDb)
        {
            List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
            if (slotInfos == null) return;
            List<DData> dataList = new List<DData>();
            foreach (var item in slotInfos)
            {
                var iid = item.QueryLong("IID", 0);
                UnitEns unit = self.GetUnit(iid);

                if (unit != null)
                {
                    if (unit.IsHero())
                    {
                        var quality = UnitConfigCategory.Instance.Get(unit.UnitId).Quality;
                        var lqiality = item.QueryInt("Quality", 0);
                        var le = item.QueryInt("Level", 0);
                        if (quality == 3)
                        {
                            // Quality is raised to 44 when smaller. Level is the unit's own level
                            // with a floor of 205, not the slot's stored level: unit level 180
                            // gives 205, and 230 stays 230.
                            lqiality = lqiality.IsQualitySmaller(44) ? 44 : lqiality;
                            le = 205 > unit.Level ? 205 : unit.Level;
                            item.Set("Quality", lqiality);
                            item.Set("Level", le);
                            dataList.Add(item);
                        }
                        else
                        {
                            dataList.Add(item);
                        }
                    }
                    else
                    {
                        dataList.Add(item);
                    }
                }
                else
                {
                    dataList.Add(item);
                }
            }

            teamDb.Set("SlotInfos", dataList);
        }

        /// <summary>
        /// For each hero in the team, builds one record per entry of GlobalConstant.EquipTypes, in
        /// that order, and stores the list under the unit's IID string. "BossRiseEquipDate" is
        /// written even when no hero qualifies.
        /// </summary>
        private static void BuildBossRiseEquipDates(this Player self, DData teamDb)
        {
            List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
            DData mainDatas = new DData();
            if (slotInfos != null)
            {
                foreach (var item in slotInfos)
                {
                    var iid = item.QueryLong("IID", 0);
                    UnitEns unit = self.GetUnit(iid);
                    if (unit != null && unit.IsHero())
                    {
                        var eType = 0;
                        List<DData> equips = new List<DData>();
                        //只添加红装给Boss
                        foreach (EquipType equipType in GlobalConstant.EquipTypes)
                        {
                            var EquipId = 0;
                            var Level = 0;
                            var Star = 0;
                            var Awake = 0;
                            var Slv = 0;
                            DData data = new DData();
                            HeroEquipEns equip = unit.GetEquipEns(equipType);
                            // A worn equip counts only at Red quality or higher, and then its real
                            // level, star, awake and SLevel are copied.
                            if (equip != null && ItemConfigCategory.Instance.GetItemQuality(equip.ClassId).IsGreaterOrEqual(Quality.Red))
                            {
                                EquipId = equip.ClassId;
                                Level = equip.Level;
                                Star = equip.Star;
                                Awake = equip.Awake;
                                Slv = equip.SLevel;
                            }
                            else
                            {
                                var quality = Quality.Red;

                                // Otherwise the record holds the Red hero equip for position
                                // eType+1 (1-based, counted in EquipTypes order), with every level
                                // field left at 0.
                                EquipId = ItemConfigCategory.Instance.GetHeroEquip(eType + 1, quality);
                            }
                            data.Set("EquipId", EquipId);
                            data.Set("lv", Level);
                            data.Set("st", Star);
                            data.Set("ak", Awake);
                            data.Set("slv", Slv);

                            equips.Add(data);
                            eType++;
                        }
                        mainDatas.Add(iid.ToString(), equips);
                    }
                }
            }
            teamDb.Add("BossRiseEquipDate", mainDatas);
        }

        /// <summary>
        /// Changes the playerTeam passed in and returns that same object. The chapter's holy item
        /// level replaces ThemeHeroHolyItemLv only when the ThemeHero_2 team holds the chapter's
        /// unit and that unit has Type 10.
        /// </summary>
        public static DData GetHeroPoetryTeamDb(this Player self, DData playerTeam, int id)
        {
            HeroPoetryChapterConfig config = HeroPoetryChapterConfigCategory.Instance.Get(id);
            TeamEns teamEns = self.GetTeam(TeamType.ThemeHero_2);
            UnitEns unit = teamEns.GetUnitByUnitId(config.UnitId);
            if (unit != null && unit.Type == 10)
            {
                // Assumes playerTeam already holds a "team" DData, as GetTeamDb output does.
                DData teamDd = playerTeam.QueryData("team");
                teamDd.Set("ThemeHeroHolyItemLv", config.holyItem);
                playerTeam.Set("team", teamDd);
            }
            return playerTeam;
        }

        /// <summary>
        /// Same pass as BuildBossRiseSlotInfos, but the floors come from UnitQualityConfigCategory
        /// rather than fixed numbers.
        /// </summary>
        private static void BuildGodFallSlotInfos(this Player self, DData teamDb)
        {
            List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
            if (slotInfos == null) return;
            List<DData> dataList = new List<DData>();
            foreach (var item in slotInfos)
            {
                var iid = item.QueryLong("IID", 0);
                UnitEns unit = self.GetUnit(iid);

                if (unit != null)
                {
                    if (unit.IsHero())
                    {
                        var quality = UnitConfigCategory.Instance.Get(unit.UnitId).Quality;
                        var lqiality = item.QueryInt("Quality", 0);
                        var le = item.QueryInt("Level", 0);
                        if (quality == 3)
                        {
                            // The slot's stored quality is ignored. A unit whose quality is
                            // smaller than 5 is raised to the fixed quality for 5, and otherwise
                            // it keeps its own.
                            lqiality = unit.Quality.IsQualitySmaller(5) ? UnitQualityConfigCategory.Instance.GetFixQuality(unit.UnitId, 5) : unit.Quality;
                            // Level is the larger of the fixed level for the chosen quality and
                            // the unit's current level, so a unit above the fixed level is never
                            // lowered.
                            le = Math.Max(UnitQualityConfigCategory.Instance.GetFixLevel(unit.UnitId, lqiality, 0xFF), unit.Level);
                            item.Set("Quality", lqiality);
                            item.Set("Level", le);
                            dataList.Add(item);
                        }
                        else
                        {
                            dataList.Add(item);
                        }
                    }
                    else
                    {
                        dataList.Add(item);
                    }
                }
                else
                {
                    dataList.Add(item);
                }
            }

            teamDb.Set("SlotInfos", dataList);
        }
    }
}
