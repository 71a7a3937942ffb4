/*
 * Builds a battle-side team from a DData snapshot and answers per-unit queries while a battle
 * runs. RefreshData resets the team, reads name, shape and team number, then runs a fixed sequence
 * of Refresh steps. Some steps fill local lookup tables (equips, emblems, thrones, holy items,
 * shapes, resonance); others push attribute totals into BattleData.Groups. RefreshFixedAttrs then
 * moves fix-battle attributes out of those groups into m_FixedAttrs, which
 * RefreshBattleUnitBaseAttr applies to hero units. Query overrides such as GetHeroEquip,
 * GetHolyItemInfo and GetThroneLevel read the tables, falling back to resonance data or the base
 * class. During battle, ChangeUnit, SwitchUnit and TryReinforcements move units between slots,
 * with m_InChgGuard blocking IsLose while a swap is pending.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    [HideInHierarchy]
    public class BattleTeamData : TeamData
    {
        /// <summary>
        /// Resonance holy item level, read from the "p6" field of the resonance data. At 40 or
        /// above it enables the core level and the main-holy slot bonus; above 20, every 5 levels
        /// add one extra resonance slot.
        /// </summary>
        protected int m_ResonanceHolyItemLevel;
        /// <summary>
        /// Core level from "p8". GetHolyCoreLevel and GetHolyItemInfo only use it when
        /// m_ResonanceHolyItemLevel is at least 40.
        /// </summary>
        protected int m_ResonanceHolyItemCoreLevel;
        /// <summary>
        /// Per-type-and-unit equip group ids from "p5". GetHeroEquip reads them with a key made of
        /// the EquipType name followed by the unit IID in RadixHelper.UID form.
        /// </summary>
        protected DData m_ResonanceEquipGroup;
        /// <summary>
        /// Slot data from "p21". InResonanceUnit and InResonanceHolyItem query it, and
        /// GetHolyItemInfo scans its holy slots to find a unit's index. RefreshResonance sets it to
        /// an empty DData when no resonance data exists.
        /// </summary>
        protected DData m_ResonanceSlotData;
        protected List<int> m_ResonanceHolyData;
        /// <summary>
        /// Per-EquipType packed resonance value. container.GetEquipInfo() unpacks its quality,
        /// level, star, awake and SLevel.
        /// </summary>
        protected Dictionary<EquipType, int> m_ResonanceEquipData;
        /// <summary>
        /// Equipment per hero IID. RefreshEquip fills it from the snapshot, and RefreshUnitEquip
        /// adds entries for units that have none.
        /// </summary>
        protected Dictionary<long, List<HeroEquipEns>> m_Equips;
        /// <summary>
        /// Resonance equips prebuilt by RefreshResonance for qualities from Red up to, but not
        /// including, Gold. Gold and above are built on demand in GetHeroEquip.
        /// </summary>
        protected Dictionary<EquipType, HeroEquipEns> m_ResonanceEquips;
        /// <summary>
        /// Emblems per hero IID. One emblem can appear under several IIDs, each time as a separate
        /// EmblemEns instance.
        /// </summary>
        protected Dictionary<long, List<EmblemEns>> m_Emblems;
        protected Dictionary<int, ThroneEns> m_Thrones;
        protected Dictionary<int, ShapeEns> m_Shapes;
        /// <summary>
        /// Holy item level per unit id, after any trial or theme overrides from
        /// RefreshTrialHolyItem are applied.
        /// </summary>
        protected Dictionary<int, int> m_HolyItemLevel;
        /// <summary>
        /// Bench quality per unit id. A missing key means the unit is not on the bench, and
        /// GetBenchQuality reports that as -1.
        /// </summary>
        protected Dictionary<int, int> m_Benches;
        protected Dictionary<int, Fix64> m_TeamAttrs;
        protected Dictionary<int, int> m_HolyVaultSkills;
        protected DData m_Records;
        /// <summary>
        /// Number of SwitchUnit calls currently waiting a frame. While it is above zero, IsLose
        /// returns false and TryReinforcements treats the team as waiting.
        /// </summary>
        protected int m_InChgGuard;
        protected List<BuffData> m_BattleBuff;
        /// <summary>
        /// Fix-battle attribute totals collected by RefreshFixedAttrs across every attribute group.
        /// Percentage attributes are stored scaled by 100.
        /// </summary>
        protected Dictionary<string, Fix64> m_FixedAttrs;
        /// <summary>
        /// The order matters. Reset runs first so tables are cleared before refilling. Attribute
        /// steps run before RefreshFixedAttrs, because it harvests whatever they put into the
        /// groups. TotalPower is computed last and written back as "fpower".
        /// </summary>
        private void RefreshData(DData data)
        {
            this.Reset(true);
            this.Data = data;
            this.Name = data.QueryString("Name", null);
            // A team counts as a player only if it has a positive ActorId and is not flagged
            // IsRobot. A robot with an ActorId is not a player.
            this.IsPlayer = this.Data.QueryLong("ActorId", 0) > 0 && !this.Data.QueryBoolean("IsRobot", false);
            var team = data.QueryData("team");
            this.m_Shape = team.QueryInt("Shape", 0);
            this.m_TeamNo = TeamConfig.GetTeam((TeamType)team.QueryInt("TeamType", 0));
            this.InitShape();

            // Records must be loaded before RefreshCollections, which reads it through the
            // GetRecordValue callback.
            this.m_Records = this.Data.QueryData("Records");
            this.RefreshEquip();
            this.RefreshEmblem();
            this.RefreshThrone();
            this.RefreshHolyItem();
            this.RefreshCollectionSkill();
            this.RefreshAppointSkill();
            this.RefreshReinforcementsSet();
            this.RefreshHolyVaultSkill();
            this.RefreshEngramForgeSkillItems();
            this.RefreshCollections();
            this.RefreshCollectionStele();
            this.RefreshVip();
            this.RefreshBless();
            this.RefreshEngineAttr();
            this.RefreshArkLab();
            this.RefreshZodiac();
            this.RefreshPicture();
            this.RefreshOriginAltar();
            this.RefreshPartAttr();
            this.RefreshDress();
            this.RefreshAppellation();
            this.RefreshPlayerImage();
            this.RefreshCastlePeakGodAttr();
            this.RefreshWorldTreeAttr();
            this.RefreshThroneFetter();
            this.RefreshEngineTalent();
            this.RefreshFishingAttr();
            this.RefreshFishRodAttr();
            this.RefreshFishsAttr();
            this.RefreshTitleLevelAttr();
            this.RefreshResonance();
            this.RefreshDrone();
            this.RefreshHeroSpirit();
            this.RefreshEngramForgeAttr();
            this.RefreshEngramForgeItemAttr();
            this.RefreshEngramForgeCustomAttr();
            this.RefreshEngramForgeDrawAttr();
            this.RefreshOther();
            this.RefreshFixedAttrs();
            this.RefreshTeam();
            this.RefreshShape();
            var totalPower = this.TotalPower;
            this.Data.SetLong("fpower", totalPower);
        }
        /// <summary>
        /// Groups each equip under the IID in its "er" field. Equips without that field go under
        /// IID 0. The dictionary is only created when at least one equip exists.
        /// </summary>
        private void RefreshEquip()
        {
            var equips = this.Data.QueryData("Equips");
            if (equips == null || equips.Count == 0)
                return;
            foreach (var kv in equips)
            {
                var equip = kv.Value as DData;
                var heroIID = equip.QueryLong("er", 0);
                if (this.m_Equips == null)
                    this.m_Equips = new Dictionary<long, List<HeroEquipEns>>();
                List<HeroEquipEns> heroEquips;
                if (!this.m_Equips.TryGetValue(heroIID, out heroEquips))
                {
                    heroEquips = new List<HeroEquipEns>();
                    this.m_Equips.Add(heroIID, heroEquips);
                }
                heroEquips.Add(HeroEquipEns.Create(null, kv.Key, equip, false));
            }
        }
        /// <summary>
        /// Each emblem is filed under its "er" owner and again under every IID in its "ers" list.
        /// If "er" is also in "ers", that hero gets the emblem twice.
        /// </summary>
        private void RefreshEmblem()
        {
            var emblems = this.Data.QueryData("Emblems");
            if (emblems == null || emblems.Count == 0)
                return;
            foreach (var kv in emblems)
            {
                var emblem = kv.Value as DData;
                var heroIID = emblem.QueryLong("er", 0);
                if (this.m_Emblems == null)
                    this.m_Emblems = new Dictionary<long, List<EmblemEns>>();
                List<EmblemEns> heroEmblems;
                if (!this.m_Emblems.TryGetValue(heroIID, out heroEmblems))
                {
                    heroEmblems = new List<EmblemEns>();
                    this.m_Emblems.Add(heroIID, heroEmblems);
                }
                heroEmblems.Add(EmblemEns.Create(null, kv.Key, emblem, false));
                var list = emblem.QueryLongList("ers", false);
                if (list != null)
                {
                    foreach (var hero in list)
                    {
                        List<EmblemEns> heroEmblems2;
                        if (!this.m_Emblems.TryGetValue(hero, out heroEmblems2))
                        {
                            heroEmblems2 = new List<EmblemEns>();
                            this.m_Emblems.Add(hero, heroEmblems2);
                        }
                        heroEmblems2.Add(EmblemEns.Create(null, kv.Key, emblem, false));
                    }
                }
            }
        }
        /// <summary>
        /// Keys that do not parse to a positive int are skipped, and for a repeated id the first
        /// ThroneEns stays. m_Thrones remains null when no valid throne exists.
        /// </summary>
        private void RefreshThrone()
        {
            var thrones = this.Data.QueryData("Thrones");
            if (thrones == null || thrones.Count == 0)
                return;
            foreach (var kv in thrones)
            {
                var throne = kv.Value as DData;
                var throneId = 0;
                int.TryParse(kv.Key, out throneId);
                if (throneId > 0)
                {
                    if (this.m_Thrones == null)
                        this.m_Thrones = new Dictionary<int, ThroneEns>();
                    ThroneEns throneEns;
                    if (!this.m_Thrones.TryGetValue(throneId, out throneEns))
                        this.m_Thrones.Add(throneId, ThroneEns.Create(null, kv.Key, throne, false));
                }
            }
        }
        /// <summary>
        /// The level table is created fresh on every refresh, even when no holy item data exists,
        /// so GetHolyItemInfo always finds a dictionary after a refresh. Keys go through int.Parse,
        /// so each key must be numeric.
        /// </summary>
        private void RefreshHolyItem()
        {
            this.m_HolyItemLevel = new Dictionary<int, int>();
            var holyItems = this.Data.QueryData("HolyItems");
            holyItems = this.RefreshTrialHolyItem(holyItems);
            if (holyItems == null || holyItems.Count == 0)
                return;
            foreach (var kv in holyItems)
            {
                var holyItem = kv.Value as DData;
                if (holyItem != null)
                    this.m_HolyItemLevel.Add(int.Parse(kv.Key), holyItem.QueryInt("lv", 0));
            }
        }
        /// <summary>
        /// Other battle types pass holyItems through unchanged. ThemeHero, ThemeHeroPVP and
        /// HeroPoetry use the team's single ThemeHeroHolyItemLv. Trial and Maze may rebuild the
        /// table from slot info and then apply BuildEquipHoly overrides.
        /// </summary>
        private DData RefreshTrialHolyItem(DData holyItems)
        {
            if (this.BattleType != BattleType.Trial
                && this.BattleType != BattleType.ThemeHero
                && this.BattleType != BattleType.ThemeHeroPVP
                && this.BattleType != BattleType.HeroPoetry
                && this.BattleType != BattleType.Maze)
                return holyItems;

            // When ThemeHeroHolyItemLv is positive, every slotted UnitId gets that same level,
            // merged over any existing entries. When it is 0, the snapshot's own holy items are
            // returned as they are.
            if (this.BattleType == BattleType.ThemeHero
                || this.BattleType == BattleType.ThemeHeroPVP
                || this.BattleType == BattleType.HeroPoetry)
            {
                var holyItemLv = this.Data.QueryData("team").QueryInt("ThemeHeroHolyItemLv", 0);
                if (holyItemLv > 0)
                {
                    var slotInfos = this.Data.QueryData("team").QueryDataList("SlotInfos", false);
                    foreach (var slotInfo in slotInfos)
                    {
                        if (holyItems == null)
                            holyItems = new DData();

                        holyItems.Set(slotInfo.QueryInt("UnitId", 0).ToString(), new DData("lv", holyItemLv));
                    }

                    return holyItems;
                }

                return holyItems;
            }

            // For event types 1 to 3, the snapshot table is discarded and rebuilt from slot info.
            // Each unit with a positive HolyItemLv whose quality is not 2 gets that value minus
            // one; for example, HolyItemLv 5 becomes level 4.
            var eventType = this.Data.QueryData("team").QueryInt("TrialEventType", 0);
            if (eventType == 1 || eventType == 2 || eventType == 3)
            {
                var slotInfos = this.Data.QueryData("team").QueryDataList("SlotInfos", false);
                holyItems = new DData();
                foreach (var slotInfo in slotInfos)
                {
                    if (slotInfo.QueryInt("HolyItemLv", 0) > 0
                        && UnitConfigCategory.Instance.GetUnitQuality(slotInfo.QueryInt("UnitId", 0)) != 2)
                        holyItems.Set(slotInfo.QueryInt("UnitId", 0).ToString(), new DData("lv", slotInfo.QueryInt("HolyItemLv", 0) - 1));
                }
            }

            // BuildEquipHoly entries are keyed by the unit IID string and override the level for
            // that unit's UnitId. An Hl of -1 leaves the entry untouched, while a missing Hl reads
            // as 0 and is written as level 0.
            var unitInfos = this.Data.QueryData("team").QueryDataList("SlotInfos", false);
            var unitHolyValues = this.Data.QueryData("team").QueryData("BuildEquipHoly");
            if (unitHolyValues != null)
            {
                foreach (var unitInfo in unitInfos)
                {
                    var unitIID = unitInfo.QueryLong("IID", 0);
                    var unitHolyValue = unitHolyValues.QueryData(unitIID.ToString());
                    if (unitHolyValue != null)
                    {
                        var unitHolyLevel = unitHolyValue.QueryInt("Hl", 0);
                        if (unitHolyLevel != -1)
                        {
                            if (holyItems == null)
                                holyItems = new DData();
                            holyItems.Set(unitInfo.QueryInt("UnitId", 0).ToString(), new DData("lv", unitHolyLevel));
                        }
                    }
                }
            }

            return holyItems;
        }
        /// <summary>
        /// Each value is cast straight to int, and keys go through int.Parse. GetHolyVaultSkill
        /// returns -1 for units missing from this table.
        /// </summary>
        private void RefreshHolyVaultSkill()
        {
            this.m_HolyVaultSkills = new Dictionary<int, int>();
            var holyVault = this.Data.QueryData("HolyVault");
            if (holyVault == null || holyVault.Count == 0)
                return;
            foreach (var kv in holyVault)
            {
                this.m_HolyVaultSkills.Add(int.Parse(kv.Key), (int)kv.Value);
            }
        }
        /// <summary>
        /// One CollectionEns is reused: it is reimported for each unlocked entry (flag "a") and
        /// pushed into its own attribute key built from the collection ID. A second pass adds every
        /// CollectValueAttr config whose flag is set in "CollectionAttrs".
        /// </summary>
        private void RefreshCollections()
        {
            var ens = this.Data.QueryData("Collections");
            if (ens == null || ens.Count <= 0)
                return;
            var collectionEns = CollectionEns.Create(null, null, null, false);
            foreach (var kv in ens)
            {
                var unlockData = kv.Value as DData;
                if (!unlockData.QueryBoolean("a", false))
                    continue;

                ((IRoleEntity)collectionEns).Reimport(kv.Key, unlockData);
                using (var attribCfg = AttribCfg.Create())
                {
                    attribCfg.AttribType = AttrType.BuildKey((int)AttribGlobal.Collection, collectionEns.ID);
                    attribCfg.IsEvent = true;
                    // GetRecordValue is passed so the group can look up record counters from
                    // m_Records while computing collection attributes.
                    this.BattleData.Groups.RefreshCollection(attribCfg, collectionEns, GetRecordValue);
                }
            }

            var collectionValue = this.Data.QueryData("CollectionAttrs");
            foreach (var attrData in CollectValueAttrConfigCategory.Instance.Values)
            {
                if (!PlayerProfile.CollectAttrFlagValue.Check(collectionValue, attrData.Id))
                    continue;

                using (var attribCfg = AttribCfg.Create())
                {
                    attribCfg.AttribType = AttrType.BuildKey((int)AttribGlobal.Collection, 0);
                    attribCfg.IsEvent = true;
                    attribCfg.SubKey = 0;
                    this.BattleData.Groups.RefreshCollectValue(attribCfg, attrData.Value, attrData.Attr);
                }
            }
        }
        /// <summary>
        /// "p1" gives the highest unlocked page and defaults to 1. For each page from 1 up to that
        /// value, the page's group is cleared, and then every map node whose flag is set in the
        /// data is added.
        /// </summary>
        private void RefreshCollectionStele()
        {
            var ens = Data.QueryData("CollectionSt");
            if (ens == null)
                return;

            var maxP = ens.QueryInt("p1", 1);
            for (var p = 1; p <= maxP; ++p)
            {
                var attrType = AttrType.BuildKey((int)AttribGlobal.CollectionStele, p);
                // Clearing first means a repeated refresh replaces a page's attributes instead of
                // stacking them.
                this.BattleData.Groups.Clear(attrType);
                var cfg = AttribCfg.Create();
                cfg.AttribType = attrType;
                cfg.IsEvent = true;

                var mapInfo = CollectionSteleMapConfigCategory.Instance.GetMapInfo(p);
                foreach (var node in mapInfo.Nodes.Values)
                {
                    var nodeKey = CollageHelper.GetNodeKey(p, node.Coordinate());
                    if (!CollectionStele.s_NodeFlag.Check(ens, nodeKey))
                        continue;
                    this.BattleData.Groups.RefreshCollectionStele(cfg, nodeKey);
                }

                if (cfg != null)
                    cfg.Dispose();
            }
        }
        /// <summary>
        /// Zero entries are kept as (0, 0) placeholders so list positions line up with the stored
        /// slots. A nonzero id whose level in Skills is not positive is dropped, which shifts the
        /// positions of later entries.
        /// </summary>
        private void RefreshCollectionSkill()
        {
            if (BattleType == BattleType.ThemeHero
            || BattleType == BattleType.ThemeHeroPVP)
                return;

            var collections = Data.QueryIntList("CollectionSkills", false);
            var skills = Data.QueryData("Skills");
            if (skills != null && collections != null)
            {
                this.CollectionSkills ??= new List<(int, int)>();
                for (int i = 0, length = collections.Count; i < length; i++)
                {
                    if (collections[i] == 0)
                    {
                        this.CollectionSkills.Add((0, 0));
                        continue;
                    }

                    // Skills is keyed by the RadixHelper.UID form of the skill id, not by its
                    // decimal string.
                    var skillData = skills.QueryInt(RadixHelper.UID(collections[i]), 0);
                    if (skillData > 0)
                    {
                        this.CollectionSkills.Add((collections[i], skillData));
                    }
                }
            }
        }
        /// <summary>
        /// Keys and values are paired by index. If either list is missing, or their lengths differ,
        /// nothing is written.
        /// </summary>
        private void RefreshAppointSkill()
        {
            var team = Data.QueryData("team");
            var keys = team.QueryIntList("AppointKeys", false);
            var values = team.QueryLongList("AppointValues", false);
            if (keys == null || values == null || keys.Count != values.Count)
                return;

            for (int i = 0; i < keys.Count; i++)
            {
                var key = keys[i];
                var value = values[i];
                this.IID2Appoint[key] = value;
            }
        }
        /// <summary>
        /// Only the unit list stored under key 501 is read. It replaces any earlier set for that
        /// slot after a full clear.
        /// </summary>
        private void RefreshReinforcementsSet()
        {
            var team = Data.QueryData("team");
            var reinforcementsSet = team.QueryData("ReinforcementsSet");
            if (reinforcementsSet != null && reinforcementsSet.Count > 0)
            {
                this.Slot2ReinforcementsSet ??= new Dictionary<int, HashSet<int>>();
                this.Slot2ReinforcementsSet.Clear();

                int slot = 501;
                var unitIds = reinforcementsSet.QueryIntList($"{slot}", false);
                if (unitIds != null && unitIds.Count > 0)
                {
                    this.Slot2ReinforcementsSet[slot] = new HashSet<int>();
                    for (int j = 0; j < unitIds.Count; j++)
                    {
                        this.Slot2ReinforcementsSet[slot].Add(unitIds[j]);
                    }
                }
            }
        }
        /// <summary>
        /// ThemeHero and ThemeHeroPVP skip all shape data, so m_Shapes may stay null in those
        /// battles. Otherwise, shapes, shape skills, the factory slot count and two attribute
        /// groups (Shape and ShapeFetter) are built.
        /// </summary>
        private void RefreshArkLab()
        {
            if (BattleType == BattleType.ThemeHero
            || BattleType == BattleType.ThemeHeroPVP)
                return;

            m_Shapes ??= new Dictionary<int, ShapeEns>();
            var ens = Data.QueryData("Shapes");
            if (ens != null)
            {
                foreach (var kv in ens)
                {
                    var shapeEns = ShapeEns.Create(null, kv.Key, kv.Value as DData, false);
                    // Shapes are keyed by ClassId, not by the snapshot key. Two entries with the
                    // same ClassId would make Add throw.
                    this.m_Shapes.Add(shapeEns.ClassId, shapeEns);
                }
            }

            var skillSlots = Data.QueryIntList("SkillSlots", false);
            var skills = Data.QueryData("Skills");
            if (skills != null && skillSlots != null)
            {
                this.ShapeSkills ??= new List<(int, int)>();
                for (int i = 0, length = skillSlots.Count; i < length; i++)
                {
                    if (skillSlots[i] == 0)
                    {
                        this.ShapeSkills.Add((0, 0));
                        continue;
                    }

                    var skillData = skills.QueryInt(RadixHelper.UID(skillSlots[i]), 0);
                    if (skillData > 0)
                    {
                        this.ShapeSkills.Add((skillSlots[i], skillData));
                    }
                }
            }

            // The factory config for the current shape level supplies SkillSlot and the Exchange
            // rate used in per-shape attribute conversion. Both become 0 when no config exists for
            // that level.
            var shapeLv = GetShapeLevel();
            var factoryCfg = ShapeFactoryConfigCategory.Instance.Get(shapeLv);
            this.SkillSlot = factoryCfg?.Slot ?? 0;
            var exchange = (Fix64)(factoryCfg?.Exchange ?? 0);
            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                foreach (var kv in m_Shapes)
                {
                    SingleComponent<CastleHelper>.Instance.GetShapeAttrs(kv.Key, kv.Value, exchange, attrs);

                    var config = ShapesConfigCategory.Instance.Get(kv.Value.ClassId);
                    ShapesStarConfig skillStarConfig = ShapesStarConfigCategory.Instance.GetConfig(config.Group, kv.Value.Star);
                    skillStarConfig?.GetExtAttrs(attrs);
                }

                SingleComponent<CastleHelper>.Instance.FillArtisanAttr(shapeLv, attrs);
                this.BattleData.Groups.RefreshShapeAttr((long)AttribGlobal.Shape, attrs);
                // The pooled dictionary is emptied and reused for fetter attributes. Without this
                // clear, shape attributes would be counted again in the ShapeFetter group.
                attrs.Clear();

                var fetterEns = Data.QueryData("ShapeFetter");
                if (fetterEns != null)
                {
                    foreach (var id in ShapeFetterConfigCategory.Instance.Keys)
                    {
                        var fetterLevel = PlayerProfile.ShapeFetters.Get(fetterEns, id);
                        if (fetterLevel > 0)
                        {
                            // The fetter level is used directly as the config level here, while
                            // RefreshThroneFetter looks up level minus one.
                            var config = ShapeFetterAttrConfigCategory.Instance.GetConfig(id, fetterLevel);
                            var attrConfigs = config.GetAttrs();
                            foreach (var attrConfig in attrConfigs)
                            {
                                attrs.AddValue(attrConfig.Attr, attrConfig.Value);
                            }
                        }
                    }
                }
                this.BattleData.Groups.RefreshShapeAttr((long)AttribGlobal.ShapeFetter, attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        /// <summary>
        /// Throne fetter attributes are summed into a pooled dictionary and always pushed, even
        /// when empty. An empty push still sets the ThroneFetter group.
        /// </summary>
        private void RefreshThroneFetter()
        {
            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                var fetterEns = Data.QueryData("ThroneFetter");
                if (fetterEns != null)
                {
                    foreach (var id in ThroneFetterConfigCategory.Instance.Keys)
                    {
                        var fetterLevel = PlayerProfile.ThroneFetters.Get(fetterEns, id);
                        if (fetterLevel > 0)
                        {
                            // Config levels are looked up as fetterLevel - 1, so a fetter at level
                            // 1 reads config level 0.
                            var config = ThroneFetterAttrConfigCategory.Instance.GetConfig(id, fetterLevel - 1);
                            var attrConfigs = config.GetAttrs();
                            foreach (var attrConfig in attrConfigs)
                            {
                                attrs.AddValue(attrConfig.Attr, attrConfig.Value);
                            }
                        }
                    }
                }
                this.BattleData.Groups.RefreshThroneAttr((long)AttribGlobal.ThroneFetter, attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        /// <summary>
        /// Each engine talent with a positive star level appends its attributes for that level into
        /// the shared dictionary. The total goes into the EngineTalent group.
        /// </summary>
        private void RefreshEngineTalent()
        {
            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                var engineTalent = Data.QueryData("EngineTalent");
                if (engineTalent != null)
                {
                    foreach (var id in EngineTalentConfigCategory.Instance.Keys)
                    {
                        var staIevel = EngineTalentInfo.StarValue.Get(engineTalent, id);
                        if (staIevel > 0)
                        {
                            var config = EngineTalentConfigCategory.Instance.Get(id);
                            config.AppendAttrs(staIevel, attrs);
                        }
                    }
                }
                this.BattleData.Groups.RefreshEngineTalent((long)AttribGlobal.EngineTalent, attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        public int GetShapeLevel()
        {
            var level = this.Data?.QueryInt("ShapeLv", 0) ?? 0;
            return level;
        }
        /// <summary>
        /// Returns the level paired with the given skill in ShapeSkills, or 0 when the skill is
        /// absent or the list was never built.
        /// </summary>
        public int GetShapeSkillLevel(int skill)
        {
            if (this.ShapeSkills != null)
            {
                foreach (var s in this.ShapeSkills)
                {
                    if (s.Item1 == skill)
                        return s.Item2;
                }
            }
            return 0;
        }
        /// <summary>
        /// Looks up the shape by the protected m_Shape field set in RefreshData. CurShape does the
        /// same through the Shape property, with a null check on m_Shapes.
        /// </summary>
        public override ShapeEns GetCurShapeEns()
        {
            ShapeEns replyEns;
            if (this.m_Shapes.TryGetValue(m_Shape, out replyEns))
            {
                return replyEns;
            }
            return null;
        }
        /// <summary>
        /// Non-skill zodiac stars add attributes per job and group at their star level. The stele
        /// configs then add step levels from the total zodiac level.
        /// </summary>
        private void RefreshZodiac()
        {
            var ens = this.Data.QueryData("Zodiac");
            if (ens == null || ens.Count <= 0)
                return;

            var starValue = ZodiacInfo.s_StarValue;
            var attrType = (long)AttribGlobal.Zodiac;
            this.Groups.Clear(attrType);
            var collection = ZodiacConfigCategory.Instance.Values;
            foreach (var config in collection)
            {
                var level = starValue.Get(ens, config.Id);
                if (level <= 0 || config.Type == ZodiacType.SkillStar)
                    continue;

                this.Groups.RefreshZodiac(attrType, config.Job, config.Group, level);
            }

            var totalLv = ens.QueryInt("lv", 0);
            // The loop stops entirely at the first stele config whose Level is above the total, so
            // configs after it are never applied. Otherwise each config adds min(StepLv, total -
            // Level): with total 25, Level 20 and StepLv 10, it adds 5.
            foreach (var config in ZodiacSteleConfigCategory.Instance.Values)
            {
                if (totalLv < config.Level)
                    return;

                var level = Math.Min(config.StepLv, totalLv - config.Level);
                if (level > 0)
                    this.Groups.RefreshZodiac(attrType, config.Group, level);
            }
        }
        private void RefreshVip()
        {
            var level = this.Data.QueryInt("Vip", 0);
            if (level > 0)
                this.BattleData.Groups.RefreshVipAttr(level);
        }
        private void RefreshBless()
        {
            var level = this.Data.QueryInt("Bless", 0);
            if (level > 0)
                this.BattleData.Groups.RefreshBlessAttr(level);
        }
        /// <summary>
        /// Each hero with a positive id and level contributes picture Hp, Attack and Defend values.
        /// These are summed across all heroes into one picture attribute group.
        /// </summary>
        private void RefreshPicture()
        {
            var ens = this.Data.QueryData("HeroPictureLv");
            if (ens == null)
                return;

            var attrMap = Pools.GetDict<string, Fix64>();
            try
            {
                foreach (var kv in ens)
                {
                    int.TryParse(kv.Key, out var heroId);
                    var level = (int)kv.Value;
                    if (heroId <= 0 || level <= 0)
                        continue;

                    attrMap.AddValue("HeroHp", UnitPictureConfigCategory.Instance.GetPictureValue(heroId, PictureValueType.Hp, level));
                    attrMap.AddValue("HeroAtk", UnitPictureConfigCategory.Instance.GetPictureValue(heroId, PictureValueType.Attack, level));
                    attrMap.AddValue("HeroDefend", UnitPictureConfigCategory.Instance.GetPictureValue(heroId, PictureValueType.Defend, level));
                }

                this.BattleData.Groups.RefreshPictureAttr(attrMap);
            }
            finally
            {
                Pools.Release(attrMap);
            }
        }
        /// <summary>
        /// Works like the collection stele pass, page by page up to "p1", but it also skips nodes
        /// whose Type is not positive before checking the unlock flag.
        /// </summary>
        private void RefreshOriginAltar()
        {
            var map = Data.QueryData("OriginAltar");
            if (map == null)
                return;

            var maxP = map.QueryInt("p1", 1);
            for (var p = 1; p <= maxP; ++p)
            {
                var attrType = AttrType.BuildKey((int)AttribGlobal.OriginAltar, p);
                this.BattleData.Groups.Clear(attrType);
                var cfg = AttribCfg.Create();
                cfg.AttribType = attrType;
                cfg.IsEvent = true;

                var mapInfo = OriginAltarMapConfigCategory.Instance.GetMapInfo(p);
                foreach (var node in mapInfo.Nodes.Values)
                {
                    if (node.Type <= 0)
                        continue;

                    var nodeKey = OriginAltarMapInfo.GetNodeKey(p, node.Coordinate());
                    if (!OriginAltarInfo.s_NodeFlag.Check(map, nodeKey))
                        continue;
                    this.BattleData.Groups.RefreshOriginAltar(cfg, nodeKey);
                }

                if (cfg != null)
                    cfg.Dispose();
            }
        }
        /// <summary>
        /// The part data is handed over as-is, and may be null when the snapshot has no PartData.
        /// </summary>
        private void RefreshPartAttr()
        {
            var dict = Data.QueryData("PartData");
            this.BattleData.Groups.RefreshPartAddtionAttr(dict);
        }
        private void RefreshEngineAttr()
        {
            var level = Data.QueryInt("EngineLevel", 0);
            this.BattleData.Groups.RefreshEngineAttr(level);
        }
        /// <summary>
        /// Each owned dress with a config adds its ownership bonus. Ids without a config are
        /// ignored, and the totals form one dress group.
        /// </summary>
        private void RefreshDress()
        {
            var dressList = this.Data.QueryIntList("HaveDressList", false);
            if (dressList == null)
                return;

            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                foreach (var dressId in dressList)
                {
                    var cfg = UnitDressConfigCategory.Instance.Get(dressId);
                    if (cfg != null)
                        cfg.AppendHaveAdd(attrs);
                }
                this.BattleData.Groups.RefreshDressAttr(attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        /// <summary>
        /// Appellations and player images below both take their attributes from FigureItemConfig
        /// but feed separate groups.
        /// </summary>
        private void RefreshAppellation()
        {
            var list = this.Data.QueryIntList("AppellationList", false);
            if (list == null)
                return;

            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                foreach (var id in list)
                {
                    var cfg = FigureItemConfigCategory.Instance.Get(id);
                    if (cfg != null)
                        cfg.AppendAttrs(attrs);
                }
                this.BattleData.Groups.RefreshAppellationAttr(attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        private void RefreshPlayerImage()
        {
            var list = this.Data.QueryIntList("PlayerImageList", false);
            if (list == null)
                return;

            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                foreach (var id in list)
                {
                    var cfg = FigureItemConfigCategory.Instance.Get(id);
                    if (cfg != null)
                        cfg.AppendAttrs(attrs);
                }
                this.BattleData.Groups.RefreshPlayerImageAttr(attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        private void RefreshCastlePeakGodAttr()
        {
            var level = Data.QueryInt("CastlePeakGod", 0);
            this.BattleData.Groups.RefreshCastlePeakGodAttr(level);
        }
        private void RefreshWorldTreeAttr()
        {
            var level = Data.QueryInt("WorldTree", 0);
            this.BattleData.Groups.RefreshWorldTreeAttr(level);
        }
        /// <summary>
        /// The fishing level and the rod star both feed the fishing group. The rod star is also
        /// read again by the rod and fish steps below.
        /// </summary>
        public void RefreshFishingAttr()
        {
            var fishingLv = Data.QueryInt("FishLv", 0);
            var rodStarLv = Data.QueryInt("FishRodStar", 0);
            this.BattleData.Groups.RefreshFishingAttr(fishingLv, rodStarLv);
        }
        public void RefreshFishRodAttr()
        {
            var fishingRodLv = Data.QueryInt("FishRodLv", 0);
            var rodstarLv = Data.QueryInt("FishRodStar", 0);
            this.BattleData.Groups.RefreshFishRodAttr(fishingRodLv, rodstarLv);
        }
        /// <summary>
        /// One FishEns is reused and reimported for each entry. Only fish whose quality is above
        /// Green add their level's attributes, and the rod star goes along to the fish group.
        /// </summary>
        public void RefreshFishsAttr()
        {
            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                var fishListDic = Data.QueryData("Fishs");
                if (fishListDic != null)
                {
                    var fish = FishEns.Create(null, "0", null, false);
                    foreach (var el in fishListDic)
                    {
                        ((IRoleEntity)fish).Reimport(el.Key, el.Value as DData);
                        var fishCfg = FishConfigCategory.Instance.Get(fish.FishId);
                        if (!fishCfg.Quality.IsQualitySmallerOrEqual(Quality.Green))
                        {
                            var fishAttrCfg = fishCfg.GetAttrConfig(fish.FishLevel);
                            fishAttrCfg.AppendAttrs(attrs);
                        }
                    }
                }
 
                var rodStarLv = Data.QueryInt("FishRodStar", 0);
                this.BattleData.Groups.RefreshFishsAttr((long)AttribGlobal.FishingRodStar, attrs, rodStarLv);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        public void RefreshTitleLevelAttr()
        {
            var titleLv = Data.QueryInt("TitleLv", 0);
            this.BattleData.Groups.RefreshTitleLevelAttr(titleLv);
        }
        /// <summary>
        /// One DroneEns is reimported for each drone. Each drone's attributes, computed from class,
        /// level, break and star, are summed into the Drone group.
        /// </summary>
        private void RefreshDrone()
        {
            var ens = this.Data.QueryData("Drones");
            if (ens == null || ens.Count == 0)
                return;

            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                var drone = DroneEns.Create(null, "0", null, false);
                foreach (var kv in ens)
                {
                    var data = kv.Value as DData;
                    ((IRoleEntity)drone).Reimport(kv.Key, data);
                    if (drone != null)
                    {
                        SingleComponent<DroneHelper>.Instance.GetDroneAttr(drone, drone.ClassId, drone.Level, drone.BreakLevel, drone.StarLevel, true, false, attrs);
                    }
                }
                this.BattleData.Groups.RefreshDroneAttr((long)AttribGlobal.Drone, attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        /// <summary>
        /// The lambda captures the HeroSpirit data and runs when the group is refreshed. Integer
        /// attributes are added as stored, and all others are divided by 100; for example, 250
        /// becomes 2.5.
        /// </summary>
        private void RefreshHeroSpirit()
        {
            const string heroSpiritKey = "HeroSpirit";
            if (this.Data.ContainsKey(heroSpiritKey))
            {
                DData data = this.Data.QueryData(heroSpiritKey);
                this.BattleData.Groups.Refresh((long)AttribGlobal.HeroSpirit, (AttrGroup attr) => {
                    foreach (string key in data.Keys)
                    {
                        bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(key);
                        attr.AddAttr(key, data.QueryFix64(key) / (isInt ? (Fix64)1 : Fix64.hundred));
                    }
                    return;
                });
            }
        }
        private void RefreshEngramForgeAttr()
        {
            var level = Data.QueryInt("EngramForge", 0);
            this.BattleData.Groups.RefreshEngramForgeAttr(level);
        }
        private void RefreshEngramForgeDrawAttr()
        {
            var level = Data.QueryInt("EngramForgeDraw", 0);
            this.BattleData.Groups.RefreshEngramForgeDrawAttr(level);
        }
        private void RefreshEngramForgeItemAttr()
        {
            var list = Data.QueryList<DData>("EngramForgeItems", false);
            this.BattleData.Groups.RefreshEngramForgeItemAttr(list);
        }
        private void RefreshEngramForgeCustomAttr()
        {
            this.BattleData.Groups.RefreshEngramForgeCustomAttr(Data.QueryData("engramForgeCustom"));
        }
        /// <summary>
        /// Always yields exactly maxSlot entries numbered from 1, even when item data is absent for
        /// a slot. A slot counts as unlocked when its number is at or below "num". The early return
        /// leaves the list empty when there is no data at all.
        /// </summary>
        private void RefreshEngramForgeSkillItems()
        {
            EngramForgeSkillSlots ??= new List<EngramForgeBattleSkillSlot>();
            EngramForgeSkillSlots.Clear();

            DData data = Data.QueryData("EngramForgeSkillItems");
            if (data == null)
            {
                return;
            }

            int unlockedCount = data?.QueryInt("num", 0) ?? 0;
            List<DData> list = data?.QueryList<DData>("list", false);
            // The slot cap depends on the team type of the battle field, not on the stored data.
            int maxSlot = MapComponent.GetEngramForgeUpper(this.BattleField.TeamType);

            Dictionary<int, DData> slotItemDic = null;
            if (list != null)
            {
                slotItemDic ??= new Dictionary<int, DData>();
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    int slot = item?.QueryInt("slot", 0) ?? 0;
                    // Items with slot numbers out of range are dropped. For a repeated slot, the
                    // last item in the list wins.
                    if (slot <= 0 || slot > maxSlot)
                    {
                        continue;
                    }

                    slotItemDic[slot] = item;
                }
            }

            for (int slot = 1; slot <= maxSlot; slot++)
            {
                DData item = null;
                slotItemDic?.TryGetValue(slot, out item);

                int itemId = item?.QueryInt("id", 0) ?? 0;
                int lv = item?.QueryInt("lv", 0) ?? 0;
                int childItemId = item?.QueryInt("cid", 0) ?? 0;
                int childLv = item?.QueryInt("clv", 0) ?? 0;

                this.EngramForgeSkillSlots.Add(new EngramForgeBattleSkillSlot()
                {
                    Slot = slot,
                    IsUnlock = slot <= unlockedCount,
                    ItemId = itemId,
                    Level = lv,
                    ChildItemId = childItemId,
                    ChildLevel = childLv,
                    ChildSkill = GetEngramForgeSkillId(childItemId, childLv),
                    SkillId = GetEngramForgeSkillId(itemId, lv),
                });
            }
        }
        /// <summary>
        /// Skill ids for higher levels are formed by appending the level as a digit. With Skill
        /// 3001, level 3 gives 30013, while level 0 or 1 gives 3001. Invalid or skill-less items
        /// give 0.
        /// </summary>
        private static int GetEngramForgeSkillId(int itemId, int level)
        {
            if (itemId <= 0)
                return 0;

            EngramForgeItemConfig itemConfig = EngramForgeItemConfigCategory.Instance.Get(itemId);
            if (itemConfig != null && itemConfig.Skill > 0)
            {
                int skillId = itemConfig.Skill;
                return level <= 1 ? skillId : skillId * 10 + level;
            }

            return 0;
        }
        /// <summary>
        /// The TeamPlus value is only applied when the key is present, through the global helper's
        /// base-plus on the team's BattleData.
        /// </summary>
        private void RefreshOther()
        {
            const string teamPlusKey = "TeamPlus";
            if (this.Data.ContainsKey(teamPlusKey))
            {
                var teamPlus = this.Data.QueryFix64(teamPlusKey);
                SingleComponent<GlobalAttrHelper>.Instance.BasePlus(this.BattleData, teamPlus);
            }
        }
        /// <summary>
        /// Moves every fix-battle attribute from every group into m_FixedAttrs, then resets the
        /// group value so it is not also applied as a normal attribute. With NoOuterAttrs, the
        /// values are reset without being collected.
        /// </summary>
        protected void RefreshFixedAttrs()
        {
            if (this.m_FixedAttrs == null)
                this.m_FixedAttrs = new Dictionary<string, Fix64>();

            foreach (var group in this.Groups.Groups.Values)
            {
                foreach (var kv in group.Attrs)
                {
                    if (!AttrConfig.CheckFixBattle(kv.Key))
                        continue;
                    var config = AttrConfigCategory.Instance.GetFinalConfig(kv.Key);
                    if (config == null)
                        continue;

                    if (BattleField.NoOuterAttrs)
                        kv.Value.SetDefault();
                    else
                    {
                        var value = kv.Value.Value;
                        // Non-value (percentage) attributes are stored scaled by 100; for example,
                        // 0.15 becomes 15.
                        if (!config.IsValue)
                            value *= Fix64.hundred;

                        if (!this.m_FixedAttrs.ContainsKey(kv.Key))
                            this.m_FixedAttrs[kv.Key] = default(Fix64);

                        // Totals add up across groups, so the same attribute from several sources
                        // becomes one summed entry.
                        this.m_FixedAttrs[kv.Key] += value;
                        kv.Value.SetDefault();
                    }
                }
            }
        }
        /// <summary>
        /// Equip data and prebuilt equips are always replaced with new dictionaries. Without
        /// resonance data, slot and group data become empty DData objects, so later queries find an
        /// empty object rather than null.
        /// </summary>
        protected void RefreshResonance()
        {
            var ens = this.Data.QueryData("resonance");
            this.m_ResonanceEquips = new Dictionary<EquipType, HeroEquipEns>();
            m_ResonanceEquipData = new Dictionary<EquipType, int>();
            if (ens == null)
            {
                m_ResonanceSlotData = new DData();
                m_ResonanceEquipGroup = new DData();
                return;
            }

            foreach (var type in GlobalConstant.EquipTypes)
            {
                var container = ResonanceInfo.EquipResonanceValue.Get(ens, (int)type);
                this.m_ResonanceEquipData.Add(type, container);
                var equipInfo = container.GetEquipInfo();
                // Only qualities from Red up to, but not including, Gold are prebuilt here. Gold
                // and above depend on the unit's equip group and are built in GetHeroEquip.
                if (equipInfo.Quality.IsQualitySmaller(Quality.Gold) && equipInfo.Quality.IsQualityGreaterOrEqual(Quality.Red))
                {
                    // The equip slot index is log2 of the flag value; for example, an EquipType
                    // value of 8 gives index 3.
                    var equipId = ItemConfigCategory.Instance.GetHeroEquip((int)Math.Log((int)type, 2), (Quality)equipInfo.Quality);
                    var data = new DData();
                    data.Set("lv", equipInfo.Level);
                    data.Set("st", equipInfo.Star);
                    data.Set("ak", equipInfo.Awake);
                    data.Set("ak", equipInfo.Awake);
                    data.Set("slv", equipInfo.SLevel);
                    data.Set("ClassId", equipId);
                    var ens2 = EquipEnsExtension.GenerateResonanceEquip(0L, data);
                    this.m_ResonanceEquips.Add(type, ens2);
                }
            }
            this.m_ResonanceSlotData = ens.QueryData("p21");
            this.m_ResonanceHolyData = ens.QueryIntList("p7", false);
            this.m_ResonanceEquipGroup = ens.QueryData("p5");
            this.m_ResonanceHolyItemLevel = ens.QueryInt("p6", 0);
            this.m_ResonanceHolyItemCoreLevel = ens.QueryInt("p8", 0);
        }
        /// <summary>
        /// Fixed attributes are applied only to hero units, under the UnitBase key. Every unit,
        /// hero or not, then gets FixedBattleAttr.
        /// </summary>
        public override void RefreshBattleUnitBaseAttr(UnitData unitData)
        {
            if (unitData.IsHero)
            {
                if (this.m_FixedAttrs != null)
                {
                    this.m_FixedAttrs.Foreach((key, value) =>
                        {
                            SingleComponent<GlobalAttrHelper>.Instance.Invoke(unitData.BattleData, key, value, (long)AttribGlobal.UnitBase);
                        }
                    );
                }

            }
            unitData.FixedBattleAttr();
        }
        public override int DataType => 2;
        public override BattleType BattleType => this.BattleField.BattleType;
        public override long TotalPower => this.GetPower();
        /// <summary>
        /// Sums the max HP of castle target units that are not armor, plus the leader's sub unit. A
        /// missing target list or leader contributes 0.
        /// </summary>
        public override long MaxHp
        {
            get
            {
                var targets = this.CastleTargets;
                long maxHp = 0;
                if (targets != null)
                {
                    for (var i = 0; i < targets.Count; ++i)
                    {
                        var subUnit = this.BattleField?.GetUnit(targets[i], true);
                        if (subUnit != null && !subUnit.IsArmor)
                            maxHp += subUnit.MaxHp;
                    }
                }
                if (this.Leader != null)
                {
                    var subUnit = this.Leader.SubUnit;
                    if (subUnit != null)
                        maxHp += subUnit.MaxHp;
                }
                return maxHp;
            }
        }
        public ShapeEns CurShape
        {
            get
            {
                return m_Shapes?.ContainsKey(this.Shape) ?? false ? m_Shapes[this.Shape] : null;
            }
        }
        public int SkillSlot { get; private set; }
        public long BattleCostHp { get; set; }
        public long BattleMaxHp { get; set; }
        public long BattleHp { get; set; }
        public Fix64 BattleHpPercent { get; set; }
        public List<(int, int)> ShapeSkills { get; protected set; }
        public List<EngramForgeBattleSkillSlot> EngramForgeSkillSlots { get; protected set; }
        public List<(int, int)> CollectionSkills { get; protected set; }
        /// <summary>
        /// Subscribes to the battle frame timer only when a battle type is set. OnDisposed
        /// unsubscribes under the same check so the pair stays balanced.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (this.BattleType != BattleType.None)
            {
                this.BattleField.FrameTimer.BattleFrameUpdate += this.OnBattleUpdate;
            }
        }
        /// <summary>
        /// Unlike Reset, disposal sets the tables to null instead of clearing them, and zeroes the
        /// HP and guard counters. Battle buffs are disposed one by one before the list is dropped.
        /// </summary>
        protected override void OnDisposed()
        {
            if (this.BattleType != BattleType.None)
            {
                this.BattleField.FrameTimer.BattleFrameUpdate -= this.OnBattleUpdate;
            }
            base.OnDisposed();
            this.SkillSlot = 0;
            this.m_Records = null;
            this.m_Equips = null;
            this.m_Emblems = null;
            this.m_Thrones = null;
            this.ShapeSkills = null;
            this.EngramForgeSkillSlots = null;
            this.CollectionSkills = null;
            this.m_Shapes = null;
            this.m_Benches = null;
            this.m_HolyItemLevel = null;
            this.m_TeamAttrs = null;
            this.m_FixedAttrs = null;
            this.m_HolyVaultSkills = null;
            this.m_InChgGuard = 0;
            this.BattleCostHp = 0;
            this.BattleMaxHp = 0;
            this.BattleHp = 0;
            this.BattleHpPercent = Fix64.zero;
            if (this.m_BattleBuff != null)
            {
                for (int k = 0; k < this.m_BattleBuff.Count; k += 1)
                {
                    this.m_BattleBuff[k].Dispose();
                }
                this.m_BattleBuff = null;
            }
        }
        /// <summary>
        /// Reset clears tables but keeps the containers for reuse by the next RefreshData. Battle
        /// buffs are disposed and the list set to null.
        /// </summary>
        protected override void Reset(bool clearUnit = true)
        {
            base.Reset(clearUnit);
            this.SkillSlot = 0;
            this.m_Records = null;
            this.m_Equips?.Clear();
            this.m_Emblems?.Clear();
            this.m_Thrones?.Clear();
            this.ShapeSkills?.Clear();
            this.EngramForgeSkillSlots?.Clear();
            this.CollectionSkills?.Clear();
            this.m_Shapes?.Clear();
            this.m_Benches?.Clear();
            this.m_HolyItemLevel?.Clear();
            this.m_HolyVaultSkills?.Clear();
            this.m_TeamAttrs?.Clear();
            this.m_FixedAttrs?.Clear();
            this.m_ResonanceEquipData?.Clear();
            this.m_ResonanceEquipGroup?.Clear();
            this.m_ResonanceEquips?.Clear();
            this.m_ResonanceSlotData?.Clear();
            if (this.m_BattleBuff != null)
            {
                for (int k = 0; k < this.m_BattleBuff.Count; k += 1)
                {
                    this.m_BattleBuff[k].Dispose();
                }
                this.m_BattleBuff = null;
            }
        }
        public override void Refresh()
        {
            this.RefreshData(this.Data);
        }
        /// <summary>
        /// Returns null, not an empty sequence, when no bench table exists.
        /// </summary>
        public override IEnumerable<int> GetBenchList()
        {
            if (this.m_Benches == null)
                return null;
            return this.m_Benches.Keys;
        }
        /// <summary>
        /// Any bench quality of 0 or more counts as being on the bench, because GetBenchQuality
        /// uses -1 for absent units.
        /// </summary>
        public override bool InBench(int unitId)
        {
            return this.GetBenchQuality(unitId) >= 0;
        }
        public override void GetShapes(List<ShapeEns> list)
        {
            list.Clear();
            if (this.m_Shapes != null)
            {
                foreach (var kv in this.m_Shapes)
                {
                    list.Add(kv.Value);
                }
            }
        }
        /// <summary>
        /// Race bonuses are computed only at this point, not inside RefreshData.
        /// </summary>
        public void OnReadyBattle()
        {
            this.RefreshRaceBonus();
        }
        private void OnBattleUpdate()
        {

        }
        /// <summary>
        /// Looks for the IID among resonance unit slots of the Hot team type.
        /// </summary>
        public bool InResonanceUnit(long unitIID)
        {
            return m_ResonanceSlotData.ContainsUnitSlotValue(unitIID, (int)TeamType.Hot);
        }
        public bool InResonanceHolyItem(int unitID)
        {
            return m_ResonanceSlotData.ContainsHolySlotValue(unitID, (int)ResonanceHolySlotType.MainUnit);
        }
        public bool InResonanceHoly(int unitID)
        {
            return m_ResonanceHolyData?.Contains(unitID) ?? false;
        }
        /// <summary>
        /// Record keys combine the fixed group 1501 with the attribute requirement. Without loaded
        /// records, every value is 0.
        /// </summary>
        public int GetRecordValue(GlobalAttrRequire attrRequire)
        {
            if (this.m_Records == null)
                return 0;
            var key = RecordKey.GetKey(1501, (int)attrRequire);
            return this.m_Records.QueryInt(key, 0);
        }
        public List<HeroEquipEns> GetUnitEquip(long unitIID)
        {
            List<HeroEquipEns> heroEquips;
            if (m_Equips != null && m_Equips.TryGetValue(unitIID, out heroEquips))
                return heroEquips;

            return null;
        }
        /// <summary>
        /// Builds a unit's equips from its config only once per IID. If the IID already has an
        /// entry, it is left as it is, including entries from the snapshot.
        /// </summary>
        public void RefreshUnitEquip(BattleUnitData unitData)
        {
            if (unitData == null || unitData.Cfg?.Equips == null)
            {
                return;
            }

            if (m_Equips == null)
            {
                m_Equips = new Dictionary<long, List<HeroEquipEns>>();
            }
            else if (m_Equips.ContainsKey(unitData.UnitIID))
            {
                return;
            }

            m_Equips[unitData.UnitIID] = new List<HeroEquipEns>();
            foreach (var key in unitData.Cfg.Equips.Keys)
            {
                var equipData = unitData.Cfg.Equips.QueryData(key);
                if (equipData != null && equipData.Count > 0)
                {
                    var heroEquip = EquipEnsExtension.GenerateHeroEquip(unitData.UnitIID, equipData);
                    m_Equips[unitData.UnitIID].Add(heroEquip);
                }
            }
        }
        /// <summary>
        /// Own equips take priority, matched by comparing 1 &lt;&lt; ChildType with the requested
        /// flag; for example, ChildType 2 matches type 4. After that comes a prebuilt Red-to-Gold
        /// resonance equip, and then an on-demand resonance equip for Gold quality and above.
        /// </summary>
        public override HeroEquipEns GetHeroEquip(long iid, int unitId, EquipType type)
        {
            if (m_Equips != null 
            && m_Equips.TryGetValue(iid, out List<HeroEquipEns> heroEquips)
            && heroEquips != null)
            {
                foreach (var equip in heroEquips)
                {
                    var config = ItemConfigCategory.Instance.Get(equip.ClassId);
                    var equipType = (EquipType)(1 << config.ChildType);
                    if (equipType == type)
                    {
                        return equip;
                    }
                }
            }

            // The Gold branch runs only for resonance units when no prebuilt equip exists for the
            // type. If no prebuilt equip exists and the branch does not return, the result is
            // null.
            var isResonance = InResonanceUnit(iid);
            HeroEquipEns ens = null;
            if (isResonance
            && !this.m_ResonanceEquips.TryGetValue(type, out ens)
            && m_ResonanceEquipData.TryGetValue(type, out int container))
            {
                var equipInfo = container.GetEquipInfo();
                if (equipInfo.Quality.IsQualityGreaterOrEqual(Quality.Gold))
                {
                    var group = m_ResonanceEquipGroup?.QueryInt($"{type}{RadixHelper.UID(iid)}", 0) ?? 0;
                    var resonanceConfig = EquipGroupSkillConfigCategory.Instance.Get(group);
                    // When the stored group has no config, the unit's default resonance group is
                    // used, but only for units in this team.
                    if (resonanceConfig == null)
                    {
                        if (!HasUnit(iid))
                        {
                            return null;
                        }
                        group = EquipResonanceConfigCategory.Instance.GetEquipResonanceGroup(unitId);
                        resonanceConfig = EquipGroupSkillConfigCategory.Instance.Get(group);
                    }
                    if (group <= 0)
                        return null;

                    var id = resonanceConfig.GetEquip(type);
                    var iidString = RadixHelper.UID(IdGenerater.GenerateId());
                    var data = new DData();
                    data.Set("lv", equipInfo.Level);
                    data.Set("st", equipInfo.Star);
                    data.Set("ak", equipInfo.Awake);
                    data.Set("slv", equipInfo.SLevel);
                    data.Set("ClassId", id);
                    // A new equip object is generated on every call, so results for Gold quality
                    // and above are not cached.
                    return EquipEnsExtension.GenerateResonanceEquip(iid, data);
                }

            }
            return ens;
        }
        public List<EmblemEns> GetUnitEmblems(long unitIID)
        {
            if (m_Emblems != null)
            {
                List<EmblemEns> emblemEnses;
                if (m_Emblems.TryGetValue(unitIID, out emblemEnses))
                    return emblemEnses;
            }
            return null;
        }
        public override int GetHolyItemLevel(int unitId)
        {
            return GetHolyItemInfo(unitId).Item2;
        }
        /// <summary>
        /// For resonance holy units, the result is true plus the resonance level, or -1 when the
        /// unit's slot index is at or past the unlocked slot count. Other units read
        /// m_HolyItemLevel, with -1 when absent.
        /// </summary>
        public override (bool, int) GetHolyItemInfo(int unitId)
        {
            if (this.InResonanceHolyItem(unitId))
            {
                var slot = -1;
                for (int index = 0; index < 20; index++)
                {
                    var unit = m_ResonanceSlotData.QueryInt(ResonanceInfoExtension.GetSlotKey(2, index), 0);
                    if (unit == unitId)
                    {
                        slot = index;
                        break;
                    }
                }
                // The unlocked count is 1, plus the main holy config's Slot at level 40 or above,
                // plus (level - 20) / 5, capped at 20. At level 30 the count is 3, so holy slots 0
                // to 2 get level 30 and slot 3 gets -1.
                var mainHoly = m_ResonanceHolyItemLevel >= 40
                    ? HolyItemResonanceLvConfigCategory.Instance.Get(m_ResonanceHolyItemCoreLevel)
                    : null;
                var extraHoly = m_ResonanceHolyItemLevel > 20
                    ? (m_ResonanceHolyItemLevel - 20) / 5
                    : 0;
                var maxSlot = Math.Min(20, 1 + (mainHoly?.Slot ?? 0) + extraHoly);
                if (slot < maxSlot && slot >= 0)
                {
                    return (true, m_ResonanceHolyItemLevel);
                }
                else
                {
                    return (true, -1);
                }
            }
            if (m_HolyItemLevel != null
                && m_HolyItemLevel.TryGetValue(unitId, out int value))
            {
                return (false, value);
            }
            return (false, -1);
        }
        /// <summary>
        /// The resonance core level is returned only when the resonance holy level is at least 40.
        /// Otherwise the base class decides.
        /// </summary>
        public override int GetHolyCoreLevel(int unitId)
        {
            if (this.InResonanceHolyItem(unitId) || this.InResonanceHoly(unitId))
            {
                if (m_ResonanceHolyItemLevel >= 40)
                {
                    return m_ResonanceHolyItemCoreLevel;
                }
            }
            return base.GetHolyCoreLevel(unitId);
        }
        public override int GetHolyVaultSkill(int unitId)
        {
            if (this.m_HolyVaultSkills != null
                && this.m_HolyVaultSkills.TryGetValue(unitId, out int value))
                return value;
            return -1;
        }
        /// <summary>
        /// Returns the first throne whose unit list contains the IID, scanning in dictionary order.
        /// With no thrones or no match, it defers to the base class.
        /// </summary>
        public override ThroneEns GetThroneLevel(long unitIID)
        {
            if(m_Thrones == null || m_Thrones.Count <= 0)
            {
                return base.GetThroneLevel(unitIID);
            }
            foreach(var kv in m_Thrones.Values)
            {
                if(kv.Units != null && kv.Units.Contains(unitIID))
                {
                    return kv;
                }
            }
            return base.GetThroneLevel(unitIID);
        }
        /// <summary>
        /// Looks up the throne by id here. The fallback goes to the base GetThroneLevel with the
        /// id.
        /// </summary>
        public override ThroneEns GetInjectThrone(int throneId)
        {
            if (m_Thrones == null || m_Thrones.Count <= 0)
            {
                return base.GetThroneLevel(throneId);
            }
            if (m_Thrones.TryGetValue(throneId, out var thrones))
            {
                return thrones;
            }
            return base.GetThroneLevel(throneId);
        }
        /// <summary>
        /// The team is not lost while a unit swap is pending, or while the unit in slot 501 has not
        /// been sent in and reinforcements are not disabled.
        /// </summary>
        public override bool IsLose()
        {
            if (m_InChgGuard > 0)
                return false;
            if (BattleData.QueryFix64("NoReReinforcements") <= 0)
            {
                int fromSlot = 501;
                UnitData reinforcements = GetUnitBySlot(fromSlot);
                if (reinforcements != null && !reinforcements.BattleData.QueryBoolean("IsUp"))
                    return false;
            }
            return base.IsLose();
        }
        /// <summary>
        /// Returns -1 for units missing from the bench or when no bench table exists.
        /// </summary>
        public int GetBenchQuality(int unitId)
        {
            if (this.m_Benches == null || this.m_Benches.ContainsKey(unitId) == false)
                return -1;
            return this.m_Benches[unitId];
        }
        public override int GetZodiacLevel(int id)
        {
            var ens = this.Data.QueryData("Zodiac");
            if (ens != null)
            {
                return ZodiacInfo.s_StarValue.Get(ens, id);
            }
            return 0;
        }
        /// <summary>
        /// Builds a temporary DroneEns from the stored data on each call. GetDroneStarLevel below
        /// does the same to read the star level.
        /// </summary>
        public override int GetDroneLevel(int id)
        {
            var ens = this.Data.QueryData("Drones");
            if (ens != null)
            {
                var droneData = ens.QueryData(id.ToString());
                var drone = DroneEns.Create(null, id.ToString(), droneData, false);
                return drone.Level;
            }
            return 0;
        }
        public override int GetDroneStarLevel(int id)
        {
            var ens = this.Data.QueryData("Drones");
            if (ens != null)
            {
                var droneData = ens.QueryData(id.ToString());
                var drone = DroneEns.Create(null, id.ToString(), droneData, false);
                return drone.StarLevel;
            }
            return 0;
        }
        /// <summary>
        /// ChargeDecBuff is subtracted only in Normal battles with a normal enemy, and in Tower
        /// battles; non-normal enemies in Normal battles subtract nothing. In every other battle
        /// type, chargeDec stays equal to chargeBuff, so a positive buff nets to zero.
        /// </summary>
        public override Fix64 GetChargeValue()
        {
            var chargeBuff = this.Data.QueryFix64("ChargeBuff");
            if (chargeBuff > Fix64.zero)
            {
                Fix64 chargeDec = chargeBuff;
                if (this.BattleType == BattleType.Normal)
                {
                    var enemyType = SingleComponent<LevelHelper>.Instance.GetBattleEnemyType(
                         this.BattleField.BattleInfo.Chapter,
                         this.BattleField.BattleInfo.Level);
                    if (enemyType != (int)EnemyType.Normal)
                    {
                        chargeDec = Fix64.zero;
                    }
                    else
                    {
                        chargeDec = Data.QueryFix64("ChargeDecBuff");
                    }
                }
                else if (this.BattleType == BattleType.Tower)
                {
                    chargeDec = Data.QueryFix64("ChargeDecBuff");
                }
                chargeBuff -= chargeDec;
            }
            return chargeBuff;
        }
        public override Fix64 GetChargeValue2()
        {
            var chargeBuff = this.Data.QueryFix64("ChargeBuff2");
            return chargeBuff;
        }
        /// <summary>
        /// Waits one battle frame before swapping, with the guard counter raised so IsLose stays
        /// false during the wait. If the wait fails, the counter is still lowered and nothing
        /// changes.
        /// </summary>
        public async ETTask SwitchUnit(int slot, DData newData, SwitchUnitType switchType = SwitchUnitType.None, bool isInit = false)
        {
            if (this.BattleField?.FrameTimer == null || newData == null)
            {
                return;
            }

            this.m_InChgGuard++;
            bool result = await this.BattleField.FrameTimer.WaitAsync(1);

            if (!result)
            {
                this.m_InChgGuard--;
                return;
            }
            this.m_InChgGuard--;

            // The old unit's id and name are taken before ChangeUnit unbinds it, so the log line
            // can still name it.
            var unit = this.GetUnitBySlot(slot)?.SubUnit;
            var unitId = unit?.UnitId ?? 0;
            var unitIID = unit?.Id ?? 0;
            var unitName = unitId > 0 ? SingleComponent<UnitHelper>.Instance.GetUnitTopName(unitId) : "";
            var newUnit = this.ChangeUnit(slot, newData, false, switchType);

            if (newData != null)
            {
                // The castle's unit list is refreshed so the castle component sees the swapped
                // unit.
                this.Castle?.SubUnit?.Logic?.GetComponent<CastleComponent>().RefreshUnits();
                this.BattleField.BattleInfo.AddLog($"切换槽位 [{slot}] : {unitName} > {SingleComponent<UnitHelper>.Instance.GetUnitTopName(newData.QueryInt("UnitId", 0))}");
            }
            else
            {
                this.BattleField.BattleInfo.AddLog($"移除槽位 [{slot}] : {unitName}");
            }
            var component = this.BattleField;
            var newLogicUnit = newUnit?.SubUnit;
            if (newLogicUnit != null)
            {
                component.RefreshUnitCache(newLogicUnit);
            }

            // Reinforcements are created unselectable by ChangeUnit. A queued fixed-update action
            // releases that flag on the new unit.
            if (switchType == SwitchUnitType.Reinforcements
            && newLogicUnit != null)
            {
                this.BattleField.BattleInfo?.AddFixedUpdateAction((result) =>
                {
                    newLogicUnit.ReleaseCanSelect();
                });
            }
        }
        /// <summary>
        /// Slot 0 is rejected, and so is a swap to the unit already in the slot (same IID). The old
        /// unit is flagged RemoveUnit and IsChange, cleared and unbound. With null data, the slot
        /// is just emptied and null is returned.
        /// </summary>
        public UnitData ChangeUnit(int slot, DData data, bool isDispose, SwitchUnitType switchType = SwitchUnitType.None)
        {
            if (slot == 0)
            {
                return null;
            }
            var iid = data?.QueryLong("IID", 0L) ?? 0L;
            var unitData = GetUnitBySlot(slot);
            if (unitData != null)
            {
                if (iid == unitData.UnitIID)
                    return null;

                var oldLogicUnit = unitData.SubUnit;
                if (oldLogicUnit != null)
                {
                    // IsChange is what TryReinforcements checks so that a unit removed by a swap
                    // does not trigger reinforcements as if it had died.
                    oldLogicUnit.BattleData.SetBoolean("RemoveUnit", true);
                    oldLogicUnit.BattleData.SetBoolean("IsChange", true);
                    oldLogicUnit.Clear(isDispose);
                }

                this.UnbindUnit(slot, unitData);
            }

            if (data == null)
            {
                return null;
            }

            var id = data.QueryInt("UnitId", 0);
            // Data without an IID gets a new one from the battle field's generator, written back
            // into the data so later reads agree.
            if (iid <= 0)
            {
                iid = this.BattleField.IDGenerater.Get();
                data.SetLong("IID", iid);
            }
            data.SetInt("Slot", slot);
            this.m_IID2Slot[iid] = slot;
            this.m_ID2Unit[id] = iid;
            var battleUnitData = UnitData.Create<BattleUnitData>(this, this, data);
            this.m_Units[iid] = battleUnitData;

            this.BindUnit(slot, battleUnitData);
            this.BattleField.DamageCount?.AddUnit(battleUnitData);

            if (switchType == SwitchUnitType.Reinforcements)
            {
                battleUnitData.BattleData.SetBoolean("IsReinforcements", true);
                battleUnitData.BattleData.SetBoolean("InitCantSelect", true);
            }
            return battleUnitData;
        }
        /// <summary>
        /// Inverse of RebindUnit: it unbinds the slot and drops the IID from the slot, id and unit
        /// maps.
        /// </summary>
        public void UnbindUnit(int slot, UnitData unit)
        {
            this.BindUnit(slot, unit, false);
            this.m_IID2Slot.Remove(unit.UnitIID);
            this.m_ID2Unit.Remove(unit.UnitId);
            this.m_Units.Remove(unit.UnitIID);
        }
        public void RebindUnit(int slot, UnitData unit)
        {
            var iid = unit.UnitIID;
            this.m_IID2Slot[iid] = slot;
            this.m_ID2Unit[unit.UnitId] = iid;
            this.m_Units[iid] = unit;

            this.BindUnit(slot, unit);
        }
        /// <summary>
        /// Sends the unit waiting in slot 501 into the given slot after a real death. It does
        /// nothing outside battle, when that unit was already sent, when reinforcements are
        /// disabled, or when the dead unit is reviving or was removed by a swap.
        /// </summary>
        public async ETTask TryReinforcements(int slot, SubUnit dieUnit, bool isInit = false)
        {
            if (!this.BattleField.InBattle)
                return;

            int fromSlot = 501;
            UnitData reinforcements = GetUnitBySlot(fromSlot);
            if (reinforcements == null || reinforcements.BattleData.QueryBoolean("IsUp"))
                return;

            if (dieUnit != null)
            {
                if (!dieUnit.IsDie || dieUnit.InRelive || dieUnit.UnitData.BattleData.QueryBoolean("IsChange"))
                {
                    return;
                }
            }

            if (this.BattleData.QueryFix64("NoReReinforcements") > Fix64.zero)
                return;

            var isWaiting = this.m_InChgGuard > 0 || this.ExistBattleGuards() || this.ExistBattleLeaders();
            // Slots up to 106 count as guard slots, and others as hero slots. On a type mismatch,
            // the target moves to slot 101 or 201 when not waiting; when waiting, the attempt is
            // dropped.
            var slotType = slot <= 106 ? UnitType.Guard : UnitType.Hero;
            var reinforcementsType = reinforcements.IsGuard ? UnitType.Guard : UnitType.Hero;
            if (reinforcementsType != slotType)
            {
                if (!isWaiting)
                    slot = reinforcements.IsGuard ? 101 : 201;
                else
                    return;
            }

            var isEnable = this.IsEnableReinforcements(slot, fromSlot, isWaiting);
            if (!isEnable)
                return;

            // While another swap, battle guard or battle leader exists, the target slot is stored
            // under the 501 key in OtherData for the reinforcement delay. Every precondition is
            // then checked again, because the battle may have changed meanwhile.
            if (isWaiting && !isInit)
            {
                var reinforcementsKey = SingleComponent<BattleValueComponent>.Instance.Int2Str(fromSlot);
                this.OtherData.SetInt(reinforcementsKey, slot);
                var waitResult = await this.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(CommonConfig.ReinforcementsTime));
                if (!waitResult)
                {
                    return;
                }

                this.OtherData?.Remove(reinforcementsKey);
                if (this.IsDisposed || this.BattleField.IsOver)
                {
                    return;
                }

                if (this.BattleData.QueryFix64("NoReReinforcements") > Fix64.zero)
                    return;

                if (reinforcements.BattleData.QueryBoolean("IsUp"))
                    return;

                if (dieUnit != null)
                {
                    if (!dieUnit.IsDie || dieUnit.InRelive || dieUnit.UnitData.BattleData.QueryBoolean("IsChange"))
                    {
                        return;
                    }
                }
            }

            // IsUp is set before any await, so a second call cannot send the same unit again.
            reinforcements.BattleData.SetBoolean("IsUp", true);
            this.UnbindUnit(fromSlot, reinforcements);

            // The unit stays in slot 501 under a fresh IID, while its stored OriginData becomes
            // the new unit in the target slot.
            reinforcements.UnitIID = this.BattleField.IDGenerater.Get();
            this.RebindUnit(fromSlot, reinforcements);
            var unitDateData = reinforcements.BattleData.QueryData("OriginData");
            await SwitchUnit(slot, unitDateData, SwitchUnitType.Reinforcements, isInit);
        }
    }
}
