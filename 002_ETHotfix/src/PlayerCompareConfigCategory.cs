/*
 * Works out a player's comparison score from a team snapshot held in DData, with one public
 * scoring method per feature: heroes, equipment, ark lab shapes, collections, thrones, emblems,
 * holy items, world tree, zodiac, drones, hero spirit and engram forge. While loading, the class
 * builds m_TypeConfigs, a two-level index from score type and then quality to a
 * PlayerCompareConfig row, and EndInit publishes the category as Instance. Most scoring methods
 * read their own keys from the snapshot, look up the item in another config category to find a
 * quality, fetch the matching row through GetConfigByType, and add per-unit rates multiplied by
 * levels, stars or awakenings. A missing snapshot section leaves that part of the sum at zero, and
 * many row lookups fall back to zero through null-conditional operators.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    [Config(-1073741824)]
	public class PlayerCompareConfigCategory : ACategory<PlayerCompareConfig>
	{
        /// <summary>
        /// Filled by OnInitialized. The outer key is a row's Type, which callers compare against
        /// PlayerScoreType casts, and the inner key is its Quality. When two rows share both keys,
        /// the one met later in dict iteration replaces the earlier one.
        /// </summary>
        private Dictionary<int,Dictionary<int,PlayerCompareConfig>> m_TypeConfigs;
        /// <summary>
        /// Assigned only in EndInit, so it stays null until loading has finished.
        /// </summary>
        public static PlayerCompareConfigCategory Instance;
        
        /// <summary>
        /// Calls base.OnInitialized first and then rebuilds the index from nothing, so the index
        /// always mirrors the current contents of the base dict.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_TypeConfigs = new Dictionary<int, Dictionary<int, PlayerCompareConfig>>();
            foreach (var item in dict.Values)
            {
                // The inner map for a type is created the first time a row of that type is seen.
                if (!m_TypeConfigs.ContainsKey(item.Type))
                {
                    m_TypeConfigs[item.Type] = new Dictionary<int, PlayerCompareConfig>();
                }

                m_TypeConfigs[item.Type][item.Quality] = item;
            }
        }

        /// <summary>
        /// Returns the quality map for a type. An unknown type gets a new empty dictionary instead
        /// of null, so callers can use TryGetValue without a null check, but anything added to that
        /// dictionary is lost.
        /// </summary>
        public Dictionary<int, PlayerCompareConfig> GetConfigs(int type)
        {
            if (m_TypeConfigs.TryGetValue(type , out var config))
            {
                return config;
            }
            return new Dictionary<int, PlayerCompareConfig>();
        }

        /// <summary>
        /// Returns null when the type or the quality is missing, which is why most scoring code
        /// reads rows with ?. and ?? 0.
        /// </summary>
        public PlayerCompareConfig GetConfigByType(int type , int quality)
        {
            var configs = GetConfigs(type);
            if (configs.TryGetValue(quality, out var result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Adds up a score for each slot in team/SlotInfos whose unit config exists and is a hero.
        /// Each hero adds a base term and level, star and awaken terms from the Hero row for its
        /// quality, and some races add extra indexed terms. Slots with unknown or non-hero units
        /// add nothing.
        /// </summary>
        public int GetHeroScore(DData team)
        {
            var score = 0;
            var slots = team.QueryData("team").QueryDataList("SlotInfos");
            var resonance = team.QueryData("resonance");
            var slotData = resonance?.QueryData("p21") ?? new DData();
            var heroResonance = resonance?.QueryInt("p0", 0) ?? 0;
            var heroResonanceLevel = resonance?.QueryInt("p2", 0) ?? 0;
            // The resonance values are shared by the whole team, so the effective level is worked
            // out once before the loop.
            var effectiveResonanceLevel = ResonanceLevelRule.GetEffectiveLevel(heroResonance, heroResonanceLevel);
            foreach (var item in slots)
            {
                var id = item.QueryInt("UnitId", 0);
                var iid = item.QueryLong("IID", 0);
                var config = UnitConfigCategory.Instance.Get(id);
                if (config == null || !config.IsHero)
                    continue;
                // A hero counts as resonating only when a resonance section exists and its p21
                // data holds the hero's IID with slot value 27. When resonance is absent, slotData
                // is an empty DData.
                var isResonance = resonance != null && slotData.ContainsUnitSlotValue(iid, 27);
                var level = item.QueryInt("Level", 0);
                var quality = item.QueryInt("Quality", 0);
                var awaken = item.QueryInt("Awaken", 0);
                var resonateLv = item.QueryInt("ResonateLv", 0);
                
                // Level is chosen in this order: a positive ResonateLv on the slot wins. Otherwise
                // a resonating hero takes the shared effective level. Heroes below Gold quality
                // are capped at the max level of their max quality, so an effective level of 300
                // with a cap of 200 gives 200. Any other hero keeps its own Level.
                if (resonateLv > 0)
                {
                    level = resonateLv;
                }
                else if (isResonance)
                {
                    if ((int)config.GetUnitQuality() >= (int)Quality.Gold)
                    {
                        level = effectiveResonanceLevel;
                    }
                    else
                    {
                        var commonMaxQuality = UnitQualityConfigCategory.Instance.GetMaxQuality(id);
                        var commonMaxQualityLevel = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(id, commonMaxQuality);
                        level = Math.Min(effectiveResonanceLevel, commonMaxQualityLevel);
                    }
                }

                // The quality that selects the row: ExQuality SS reads the Red row, SSS reads the
                // Gold row, and any other value keeps config.Quality.
                var realQuality = config.Quality;
                if (config.ExQuality == ExQuality.SS)
                {
                    realQuality = (int)Quality.Red;
                }
                else if (config.ExQuality == ExQuality.SSS)
                {
                    realQuality = (int)Quality.Gold;
                }
                var commonCfg = this.GetConfigByType((int)PlayerScoreType.Hero, realQuality);
                // Index 0 terms apply to every hero. For example, UpScore[0]=100 and
                // LevelScore[0]=2 at level 50 add 100+100=200 before the star and awaken terms.
                score += commonCfg?.UpScore[0] ?? 0;
                score += commonCfg?.LevelScore[0] * level ?? 0;
                score += commonCfg?.StarScore[0] * CollectionUtil.Instance.GetHeroQualityStar(quality) ?? 0;
                score += commonCfg?.AwakonScore[0] * awaken ?? 0;

                // Demigod and Darkin heroes also add the index 1 terms. In these terms awaken
                // passes through GetHeroQualityStar, whereas the index 0 term multiplies the raw
                // awaken value.
                if (config.UnitRace == UnitRace.Demigod || config.UnitRace == UnitRace.Darkin)
                {
                    score += commonCfg?.UpScore[1] ?? 0;
                    score += commonCfg?.LevelScore[1] * level ?? 0;
                    score += commonCfg?.StarScore[1] * CollectionUtil.Instance.GetHeroQualityStar(quality) ?? 0;
                    score += commonCfg?.AwakonScore[1] * CollectionUtil.Instance.GetHeroQualityStar(awaken) ?? 0;
                }

                // SpiritRealm heroes add the index 2 terms instead. A unit has a single race, so a
                // hero gets at most one extra set.
                if (config.UnitRace == UnitRace.SpiritRealm)
                {
                    score += commonCfg?.UpScore[2] ?? 0;
                    score += commonCfg?.LevelScore[2] * level ?? 0;
                    score += commonCfg?.StarScore[2] * CollectionUtil.Instance.GetHeroQualityStar(quality) ?? 0;
                    score += commonCfg?.AwakonScore[2] * CollectionUtil.Instance.GetHeroQualityStar(awaken) ?? 0;
                }
            }
            return score;
        }

        /// <summary>
        /// Sums three parts: one term per owned shape, an atlas term per ShapeFetter entry with a
        /// positive value, and an overall term driven by ShapeLv.
        /// </summary>
        public int GetArkLabScore(DData team)
        {
            var score = 0;
            var shapes = team.QueryData("Shapes");
            if (shapes != null)
            {
                foreach (var item in shapes)
                {
                    // Shapes keys are parsed as shape ids, and int.Parse throws FormatException on
                    // a key that is not numeric. Unknown ids are skipped.
                    var shapeId = int.Parse(item.Key);
                    var shapeConfig = ShapesConfigCategory.Instance.Get(shapeId);
                    if (shapeConfig != null)
                    {
                        var cfg = this.GetConfigByType((int)PlayerScoreType.ArkLab, shapeConfig.Quality);
                        score += cfg?.UpScore[0] ?? 0;
                        score += cfg?.StarScore[0] * (item.Value as DData).QueryInt("st", 0) ?? 0;
                    }
                }
            }

            var atlas = team.QueryData("ShapeFetter");
            if (atlas != null)
            {
                // Walks every ShapeFetter config key rather than the snapshot and reads each value
                // through PlayerProfile.ShapeFetters. The atlas rate comes from the quality of the
                // fetter's first shape.
                foreach (var item in ShapeFetterConfigCategory.Instance.Keys)
                {
                    int value = PlayerProfile.ShapeFetters.Get(atlas, item);
                    if (value > 0)
                    {
                        var config = ShapeFetterConfigCategory.Instance.Get(item);
                        if (config != null && config.Shapes.Length > 0)
                        {
                            var shapeConfig = ShapesConfigCategory.Instance.Get(config.Shapes[0]);
                            if (shapeConfig != null)
                            {
                                var cfg = this.GetConfigByType((int)PlayerScoreType.ArkLab, shapeConfig.Quality);
                                score += cfg?.AtlasScore * value ?? 0;
                            }
                        }
                    }
                }
            }

            // The stage is lv/20+1, except that lv 0 gives stage 0. For example, lv 19 gives 1, lv
            // 45 gives 3 and lv 0 gives 0. Mathf.Max keeps a negative lv from producing a negative
            // stage.
            var lv = team.QueryInt("ShapeLv", 0);
            var st = Mathf.Max(0, lv / 20 + 1);
            if (lv == 0)
            {
                st = 0;
            }
            // General ark lab rates live in the row with quality 0. The row is dereferenced
            // without a null check, so an ArkLab row with quality 0 has to exist.
            var commonCfg = this.GetConfigByType((int)PlayerScoreType.ArkLab, 0);
            score += lv * commonCfg.LevelScore[0];
            score += st * commonCfg.StarScore[0];
            return score;
        }

        /// <summary>
        /// Each known collection adds a base term plus star and level terms from the Collections
        /// row for its quality. Each collection skill group then adds the SuitScore for the group's
        /// skill quality.
        /// </summary>
        public int GetCollectionsScore(DData team)
        {
            var score = 0;
            var collections = team.QueryData("Collections");
            if (collections != null)
            {
                foreach (var item in collections)
                {
                    var id = int.Parse(item.Key);
                    var config = CollectionConfigCategory.Instance.Get(id);
                    if (config != null)
                    {
                        var lv = (item.Value as DData).QueryInt("lv", 0);
                        var st = (item.Value as DData).QueryInt("st", 0);
                        var cfg = this.GetConfigByType((int)PlayerScoreType.Collections, config.Quality);
                        score += cfg?.UpScore[0] ?? 0;
                        score += cfg?.StarScore[0] * st ?? 0;
                        score += cfg?.LevelScore[0] * lv ?? 0;
                    }
                }
            }

            // Every id in CollectionSkills is scored separately, so an id that appears twice
            // counts twice. Ids without a group config add nothing.
            var collectionSkills = team.QueryIntList("CollectionSkills");
            if (collectionSkills != null)
            {
                foreach (var item in collectionSkills)
                {
                    var groupConfig = CollectionGroupConfigCategory.Instance.GetSkillGroupConfig(item);
                    if (groupConfig != null)
                    {
                        var cfg = this.GetConfigByType((int)PlayerScoreType.Collections, groupConfig.SkillQuality);
                        score += cfg?.SuitScore ?? 0;
                    }
                }
            }
            return score;
        }

        /// <summary>
        /// First groups owned equipment by wearer IID, then pre-builds resonance equipment of Red
        /// quality or above, one per equip type. It then picks at most one piece per type for each
        /// hero through GetEquip and adds the piece scores and the hero's suit score.
        /// </summary>
        public int GetEquipScore(DData team)
        {
            var score = 0;
            var equipDatas = team.QueryData("Equips");
            var equipRess = new Dictionary<long, Dictionary<int,int>>();
            var equips = new Dictionary<long, List<HeroEquipEns>>();
            
            // Entries without an "er" value are grouped under IID 0.
            if ((equipDatas?.Count ?? 0) > 0)
            {
                foreach (var item in equipDatas)
                {
                    var data = item.Value as DData;
                    var iid = data.QueryLong("er", 0L);
                    if (!equips.TryGetValue(iid, out var heroEquips))
                    {
                        heroEquips = new List<HeroEquipEns>();
                        equips.Add(iid, heroEquips);
                    }
                    heroEquips.Add(HeroEquipEns.Create(null, item.Key, data));
                }
            }

            var resonanceEquipItems = team.QueryData("resonance") ?? new DData();
            var resonanceEquipSlots = resonanceEquipItems?.QueryData("p21") ?? new DData();
            var resonanceEquipGroup = resonanceEquipItems?.QueryData("p5") ?? new DData();
            var resonanceEquips = new Dictionary<EquipType, HeroEquipEns>();
            var resonanceEquipEnsData = new Dictionary<EquipType, int>();
            // Stores the shared resonance value for every equip type, even below Red, because
            // GetEquip later uses it to build Gold pieces. Only Red-or-higher values get a
            // pre-built item here.
            foreach (var item in GlobalConstant.EquipTypes)
            {
                var tempEquipEns = ResonanceInfo.EquipResonanceValue.Get(resonanceEquipItems, (int)item);
                resonanceEquipEnsData.Add(item, tempEquipEns);
                var equipEnsInfo = tempEquipEns.GetEquipInfo();
                if (equipEnsInfo.Quality.IsQualityGreaterOrEqual(Quality.Red))
                {
                    // EquipType values are single-bit flags, matching how GetEquip builds them
                    // with 1 << ChildType, so Log2 gives back the child type index. For example, a
                    // flag of 8 gives 3.
                    var equipItemConfigId = ItemConfigCategory.Instance.GetHeroEquip((int)Math.Log((double)item, 2), (Quality)equipEnsInfo.Quality);
                    var equipItemData = new DData();
                    equipItemData.Set("lv", equipEnsInfo.Level);
                    equipItemData.Set("st", equipEnsInfo.Star);
                    equipItemData.Set("ak", equipEnsInfo.Awake);
                    equipItemData.Set("ak", equipEnsInfo.Awake);
                    equipItemData.Set("slv", equipEnsInfo.SLevel);
                    equipItemData.Set("ClassId", equipItemConfigId);
                    // These pieces are built with IID 0 and are shared by every resonating hero
                    // that lacks an owned piece of this type.
                    var genEquipEns = EquipEnsExtension.GenerateResonanceEquip(0, equipItemData);
                    resonanceEquips.Add(item, genEquipEns);
                }
            }

            var equipedSuits = new List<HeroEquipEns>();
            var heroDatas = team.QueryData("team").QueryDataList("SlotInfos");
            foreach (var item in heroDatas)
            {
                var heroId = item.QueryInt("UnitId", 0);
                var iid = item.QueryLong("IID", 0);
                var config = UnitConfigCategory.Instance.Get(heroId);
                if (config == null || !config.IsHero)
                    continue;
                // The list is reused for each hero and cleared first, so the suit bonus counts
                // only this hero's pieces.
                equipedSuits.Clear();
                foreach (var type in GlobalConstant.EquipTypes)
                {
                    var equip = GetEquip(equips, resonanceEquips, resonanceEquipEnsData, resonanceEquipGroup, resonanceEquipSlots, iid, heroId, type);
                    if (equip != null)
                    {
                        equipedSuits.Add(equip);
                        // The running total is passed into the helper and the helper returns the
                        // new total.
                        score = GetEquipScore(equip, score);
                    }
                }

                score = GetSuitScore(equipedSuits, score);
            }
            return score;
        }

        /// <summary>
        /// The same slot-membership check as in GetHeroScore, with slot value 27, applied to a unit
        /// IID.
        /// </summary>
        public bool InResonanceUnit(DData slotData, long unitIID)
        {
            return slotData.ContainsUnitSlotValue(unitIID, 27);
        }

        /// <summary>
        /// Picks the piece a hero wears for one type. It first returns the hero's own piece of that
        /// type, taking the first match in list order. If the hero resonates, it returns the
        /// pre-built Red-or-higher piece, or builds a new one at Gold or above from the hero's
        /// equip group. Otherwise it returns null.
        /// </summary>
        private HeroEquipEns GetEquip(Dictionary<long, List<HeroEquipEns>> equips, Dictionary<EquipType, HeroEquipEns> resonanceEquips, Dictionary<EquipType, int> resonanceEquipData, DData resonanceEquipGroup, DData slotData, long iid, int unitId,EquipType type)
        {
            if (equips != null && equips.TryGetValue(iid, out var heroEquips) && heroEquips != null)
            {
                foreach (var item in heroEquips)
                {
                    var config = ItemConfigCategory.Instance.Get(item.ClassId);
                    // ChildType n maps to the flag 1 << n, so a ChildType of 2 matches the type
                    // flag 4.
                    var eType = (EquipType)(1 << config.ChildType);
                    if (eType == type)
                    {
                        return item;
                    }
                }
            }

            var isNativeResonance = this.InResonanceUnit(slotData, iid);
            if (isNativeResonance)
            {
                // A type with a pre-built piece returns that piece. Building a new piece happens
                // only when no pre-built piece exists.
                if (!resonanceEquips.TryGetValue(type, out var equip))
                {
                    if (resonanceEquipData.TryGetValue(type, out var tempEquipId))
                    {
                        var info = tempEquipId.GetEquipInfo();
                        // A piece is built only when the resonance value's quality is at least
                        // Gold. Otherwise equip stays null.
                        if (info.Quality.IsQualityGreaterOrEqual(Quality.Gold))
                        {
                            // The group is read from p5 under the type name followed by
                            // RadixHelper.UID of the hero IID. When that group has no skill
                            // config, the hero's default resonance group is used instead.
                            var group = resonanceEquipGroup?.QueryInt($"{type}{RadixHelper.UID(iid)}", 0) ?? 0;
                            var groupConfigData = EquipGroupSkillConfigCategory.Instance.Get(group);
                            if (groupConfigData == null)
                            {
                                group = EquipResonanceConfigCategory.Instance.GetEquipResonanceGroup(unitId);
                                groupConfigData = EquipGroupSkillConfigCategory.Instance.Get(group);
                            }

                            // A group of zero or less gives the hero no piece of this type.
                            if (group <= 0)
                            {
                                return null;
                            }
                            var configId = groupConfigData.GetEquip(type);
                            var iidStr = RadixHelper.UID(IdGenerater.GenerateId());
                            var itemData = new DData();
                            itemData.Set("lv", info.Level);
                            itemData.Set("st", info.Star);
                            itemData.Set("ak", info.Awake);
                            itemData.Set("slv", info.SLevel);
                            itemData.Set("ClassId", configId);
                            // Unlike the pre-built pieces, this one carries the hero's IID and is
                            // not cached, so every call creates a new object.
                            return EquipEnsExtension.GenerateResonanceEquip(iid, itemData);
                        }
                    }
                }
                return equip;
            }
            return null;
        }
        
        /// <summary>
        /// Adds UpScore[0] from the HeroItem row for the item's quality. Gold items also add
        /// GoldScore indexed by star, RefineScore times SLevel and SoulScore times Awake. For
        /// example, star 2, SLevel 3 and Awake 1 with RefineScore 10 and SoulScore 20 add
        /// GoldScore[2]+30+20.
        /// </summary>
        private int GetEquipScore(HeroEquipEns equipEns, int score)
        {
            var config = ItemConfigCategory.Instance.Get(equipEns.ClassId);
            if (config != null)
            {
                var cfg = this.GetConfigByType((int)PlayerScoreType.HeroItem, config.Quality);
                // UpScore is only read when the array exists and has at least one entry.
                if (cfg.UpScore != null && cfg.UpScore.Length >= 1)
                {
                    score += cfg.UpScore[0];
                }

                if (config.Quality == (int)Quality.Gold)
                {
                    var star = equipEns.Star;
                    var sLevel = equipEns.SLevel;
                    var awake = equipEns.Awake;
                    score += cfg?.GoldScore[star] ?? 0;
                    score += (cfg?.RefineScore ?? 0) * sLevel;
                    score += (cfg?.SoulScore ?? 0) * awake;
                }
            }
            return score;
        }

        /// <summary>
        /// For each attribute type in s_AttrTypes that is present in the hero's group attributes,
        /// adds the SuitScore of the HeroItem row whose quality is the tuple's second item. A
        /// further bonus applies when the gold count is exactly four.
        /// </summary>
        private int GetSuitScore(List<HeroEquipEns> equips, int score)
        {
            var groupAttrs = EquipGroupAttrConfigCategory.Instance.GetEquipGroupAttrs(equips);
            foreach (var item in EquipGroupAttrConfigCategory.s_AttrTypes)
            {
                if (groupAttrs.TryGetValue(item, out var group))
                {
                    var cfg = this.GetConfigByType((int)PlayerScoreType.HeroItem, group.Item2);
                    score += cfg?.SuitScore ?? 0;
                }
            }
            
            var goldCount = 0;
            foreach (var item in equips)
            {
                var config = ItemConfigCategory.Instance.Get(item.ClassId);
                if (config.Quality == (int)Quality.Gold)
                {
                    goldCount++;
                }
            }
            // The bonus needs exactly four Gold pieces, so three or five Gold pieces add no
            // GoldSuitScore.
            if (goldCount == 4)
            {
                var cfg = this.GetConfigByType((int)PlayerScoreType.HeroItem, (int)Quality.Gold);
                score += cfg?.GoldSuitScore[0] ?? 0;
            }
            return score;
        }

        /// <summary>
        /// The first pass scores only thrones with at least one positive unit id in "us", adding
        /// base, level and star terms. A throne linked through "it" adds a quarter of its own base,
        /// level and star score. The second pass adds AtlasScore times star for every throne that
        /// has a config, whether or not it is unlocked.
        /// </summary>
        public int GetThroneScore(DData team)
        {
            var score = 0;
            var thrones = team.QueryData("Thrones");
            if (thrones != null)
            {
                foreach (var item in thrones)
                {
                    var unitIds = (item.Value as DData).QueryLongArray("us");
                    if (unitIds != null && unitIds.Length > 0)
                    {
                        var unlocked = false;
                        foreach (var id in unitIds)
                        {
                            if (id > 0)
                            {
                                unlocked = true;
                                break;
                            }
                        }
                        var throneId = int.Parse(item.Key);
                        var throneConfig = ThroneConfigCategory.Instance.Get(throneId);
                        if (throneConfig != null && unlocked)
                        {
                            var cfg = this.GetConfigByType((int)PlayerScoreType.Throne, throneConfig.Quality);
                            score += cfg?.UpScore[0] ?? 0;
                            score += cfg?.LevelScore[0] * (item.Value as DData).QueryInt("lv", 0) ?? 0;
                            score += cfg?.StarScore[0] * (item.Value as DData).QueryInt("st", 0) ?? 0;
                        
                            var collectionId = (item.Value as DData).QueryInt("it", 0);
                            if (collectionId > 0)
                            {
                                // The linked throne is looked up by its id string inside the same
                                // Thrones section. A missing entry or missing config adds nothing.
                                var cc = thrones.QueryData(collectionId.ToString());
                                if (cc != null)
                                {
                                    var collectionConfig = ThroneConfigCategory.Instance.Get(collectionId);
                                    if (collectionConfig != null)
                                    {
                                        var ccfg = this.GetConfigByType((int)PlayerScoreType.Throne, collectionConfig.Quality);
                                        var cscore = 0;
                                        cscore += ccfg?.UpScore[0] ?? 0;
                                        cscore += ccfg?.LevelScore[0] * cc.QueryInt("lv", 0) ?? 0;
                                        cscore += ccfg?.StarScore[0] * cc.QueryInt("st", 0) ?? 0;
                                        // The quarter is truncated toward zero, so a cscore of
                                        // 1003 becomes 250.
                                        cscore = (int)(cscore * 0.25f);
                                        score += cscore;
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (var item in thrones)
                {
                    var throneId = int.Parse(item.Key);
                    var throneConfig = ThroneConfigCategory.Instance.Get(throneId);
                    if (throneConfig != null)
                    {
                        var cfg = this.GetConfigByType((int)PlayerScoreType.Throne, throneConfig.Quality);
                        score += cfg?.AtlasScore * (item.Value as DData).QueryInt("st", 0) ?? 0;
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// Each emblem with a config adds the UpScore of the Emblem row for its quality. Each of
        /// its skills adds the UpScore of the Emblem row stored under the negated skill level.
        /// </summary>
        public int GetEmblemScore(DData team)
        {
            var score = 0;
            var emblems = team.QueryData("Emblems");
            if (emblems != null)
            {
                foreach (var data in emblems.Values)
                {
                    var emblemClassId = (data as DData).QueryInt("ClassId", 0);
                    var emblemConfig = EmblemConfigCategory.Instance.Get(emblemClassId);
                    if (emblemConfig != null)
                    {
                        var cfg = this.GetConfigByType((int)PlayerScoreType.Emblem, emblemConfig.Quality);
                        score += cfg?.UpScore[0] ?? 0;
                        
                        var skills = (data as DData).QueryIntArray("s");
                        if (skills != null && skills.Length > 0)
                        {
                            var emblemLv = (data as DData).QueryInt("lv", 0);
                            for (int i = 0; i < skills.Length; i++)
                            {
                                var skillId = EmblemEnsExtension.GetSkillId(skills[i]);
                                var skillConfig = EmblemSkillConfigCategory.Instance.Get(skillId);
                                // The skill's own level plus the emblem level, capped at the
                                // skill's MaxLevel. For example, 3 plus 5 with a MaxLevel of 6
                                // gives 6, which reads the row with quality -6.
                                var level = Math.Min(skillConfig.MaxLevel, skills[i].GetSkillLevel() + emblemLv);
                                var skillCfg = this.GetConfigByType((int)PlayerScoreType.Emblem, -level);
                                score += skillCfg?.UpScore[0] ?? 0;
                            }
                        }
                        
                    }
                }
            }
            return score;
        }

        public int GetHolyItemScore(DData team)
        {
            var score = 0;
            var holyItems = team.QueryData("HolyItems");
            if (holyItems != null)
            {
                var resonance = team.QueryData("resonance");
                var hasResonance = (resonance?.Count ?? 0) > 0;
                var slotData = hasResonance ? resonance.QueryData("p21") : DData.Empty;
                // Set to -1 without resonance, so all the later level thresholds stay false.
                var holyResonanceLevel = 
                    hasResonance ? 
                    resonance.QueryInt("p6", 0)
                    : -1;

                // The bonus id is read only from holy resonance level 40 upward. Below 40 no bonus
                // config is loaded.
                var sBonusId = holyResonanceLevel < 40 ? 0 : resonance.QueryInt("p8", 0);
                var slots = team.QueryData("team").QueryDataList("SlotInfos");
                var bonusConfig = holyResonanceLevel >= 40 ? HolyItemResonanceLvConfigCategory.Instance.Get(sBonusId) : null;
                // Unlocked slots are one base slot, plus the bonus config's slots, plus one for
                // each full 5 levels above 20, capped at 20. For example, level 47 gives
                // (47-20)/5=5, and with a bonus Slot of 2 the total is 1+2+5=8.
                var slotBonusNum = holyResonanceLevel > 20 ? (holyResonanceLevel - 20) / 5 : 0;
                var unlockHolyItem = Math.Min(20, 1 + (bonusConfig?.Slot ?? 0) + slotBonusNum);
                foreach (var item in slots)
                {
                    var id = item.QueryInt("UnitId", 0);
                    var config = UnitConfigCategory.Instance.Get(id);
                    if (config == null || !config.IsHero)
                        continue;
                    // Holy rows are selected by the hero's ExQuality rather than by Quality.
                    var heroHolyCfg = this.GetConfigByType((int)PlayerScoreType.HeroHoly, (int)config.ExQuality);
                    // Holy resonance is checked by unit id with slot value 20, not by IID as hero
                    // and equipment resonance are.
                    var isResonance = hasResonance && slotData.ContainsHolySlotValue(id, 20);
                    if (isResonance && holyResonanceLevel > 0)
                    {
                        var slotIndex = -1;
                        // Finds the hero's position among the 20 keys built by GetSlotKey(2, i).
                        // The hero scores only when that position is below the unlocked slot
                        // count, and it then counts at holy resonance level + 1.
                        for (int i = 0; i < 20; i++)
                        {
                            var magic = slotData.QueryInt(ResonanceInfoExtension.GetSlotKey(2, i), 0);
                            if (id == magic)
                            {
                                slotIndex = i;
                                break;
                            }
                        }

                        var magicLv = -1;
                        if (slotIndex < unlockHolyItem && slotIndex >= 0)
                        {
                            magicLv = holyResonanceLevel + 1;
                        }

                        if (magicLv >= 0)
                        {
                            score += heroHolyCfg?.UpScore[0] ?? 0;
                            score += heroHolyCfg?.LevelScore[0] * magicLv ?? 0;
                        }
                    }
                    else
                    {
                        // A hero that is not resonating uses its own holy item entry, keyed by
                        // unit id. The level is lv + 1, so a stored lv of 0 still counts once.
                        var data = holyItems.QueryData(id.ToString());
                        if (data != null)
                        {
                            score += heroHolyCfg?.UpScore[0] ?? 0;
                            var lv = data.QueryInt("lv", 0) + 1;
                            score += heroHolyCfg?.LevelScore[0] * lv ?? 0;
                        }
                    }
                }
            }
            return score;
        }

        /// <summary>
        /// Multiplies the WorldTree level by LevelScore[0] of the quality 0 WorldTree row. The row
        /// is dereferenced without a null check.
        /// </summary>
        public int GetWorldTreeScore(DData team)
        {
            var lv = team.QueryInt("WorldTree", 0);
            var config = GetConfigByType((int)PlayerScoreType.WorldTree, 0);
            return lv * config.LevelScore[0];
        }

        /// <summary>
        /// For each zodiac config, reads its star count through s_StarValue. SkillStar entries
        /// score star times LevelScore[0], and all other types score star times PassiveScore.
        /// </summary>
        public int GetZodiacScore(DData team)
        {
            var score = 0;
            var config = GetConfigByType((int)PlayerScoreType.Zodiac, 0); 
            var zodiac = team.QueryData("Zodiac");
            if (zodiac != null && zodiac.Count > 0)
            {
                var zodiacValues = ZodiacInfo.s_StarValue;
                var idList = ZodiacConfigCategory.Instance.Values;
                foreach (var item in idList)
                {
                    var star = zodiacValues.Get(zodiac, item.Id);
                    if (star > 0)
                    {
                        if (item.Type != ZodiacType.SkillStar)
                        {
                            score += star * config.PassiveScore;
                        }
                        else
                        {
                            score += star * config.LevelScore[0];
                        }
                        
                    }
                }
            }
            return score;
        }

        /// <summary>
        /// Drone rows are keyed by the drone id instead of a quality. Level, BreakLevel and
        /// StarLevel come from the DroneEns built over the entry.
        /// </summary>
        public int GetDroneScore(DData team)
        {
            var score = 0;
            var drones = team.QueryData("Drones");
            if (drones != null)
            {
                foreach (var item in drones)
                {
                    var id = int.Parse(item.Key);
                    var droneConfig = DroneConfigCategory.Instance.Get(id);
                    if (droneConfig != null)
                    {
                        var data = (DData)item.Value;
                        var ens = DroneEns.Create(null, item.Key, data);
                        var cfg = this.GetConfigByType((int)PlayerScoreType.Drone, id);
                        score += ens.Level * cfg.LevelScore[0];
                        score += ens.BreakLevel * cfg.AwakonScore[0];
                        score += ens.StarLevel * cfg.StarScore[0];
                    }
                }
            }
            return score;
        }

        /// <summary>
        /// Returns the stored HeroSpirit_0 value as is. A null team gives 0.
        /// </summary>
        public int GetHeroSpiritScore(DData team)
        {
            var score = team?.QueryInt("HeroSpirit_0", 0) ?? 0;
            return score;
        }

        /// <summary>
        /// Always includes the battle level score. A non-empty EngramForgeItems list adds one score
        /// per item and ends there. Otherwise, entries under EngramForgeSkillItems/list are scored
        /// instead, and with neither list only the battle level score remains.
        /// </summary>
        public int GetEngramForgeScore(DData team)
        {
            var score = GetEngramForgeBattleLevelScore(GetEngramForgeBattleLevel(team));
            var equippedItems = team?.QueryDataList("EngramForgeItems");
            if (equippedItems != null && equippedItems.Count > 0)
            {
                foreach (var item in equippedItems)
                {
                    score += GetEngramForgeItemScore(item);
                }

                return score;
            }

            var skillItems = team?.QueryData("EngramForgeSkillItems")?.QueryDataList("list");
            if (skillItems == null)
            {
                return score;
            }

            foreach (var item in skillItems)
            {
                var skillId = item.QueryInt("id", 0);
                // The skill level is passed as the star count, raised to at least 1, with awake 0.
                var skillLv = Mathf.Max(1, item.QueryInt("lv", 0));
                score += GetEngramForgeItemScore(skillId, skillLv, 0);
            }

            return score;
        }

        /// <summary>
        /// EngramForge may be a nested DData, in which case BattleLevel is used when positive and
        /// p3 otherwise, or a plain integer read directly. A null team gives 0.
        /// </summary>
        public int GetEngramForgeBattleLevel(DData team)
        {
            if (team == null)
            {
                return 0;
            }

            var engramForge = team.Query("EngramForge");
            if (engramForge is DData engramForgeData)
            {
                var battleLevel = engramForgeData.QueryInt("BattleLevel", 0);
                return battleLevel > 0 ? battleLevel : engramForgeData.QueryInt("p3", 0);
            }

            return team.QueryInt("EngramForge", 0);
        }

        /// <summary>
        /// The battle level rate is LevelScore[0] of the EngramForgeItem row with quality -2, and
        /// negative levels count as 0. For example, level 12 at a rate of 5 gives 60.
        /// </summary>
        public int GetEngramForgeBattleLevelScore(int battleLevel)
        {
            var cfg = GetConfigByType((int)PlayerScoreType.EngramForgeItem, -2);
            return Mathf.Max(0, battleLevel) * GetScoreValue(cfg?.LevelScore, 0);
        }

        public int GetEngramForgeItemScore(DData item)
        {
            if (item == null)
            {
                return 0;
            }

            return GetEngramForgeItemScore(GetEngramForgeItemClassId(item), GetEngramForgeItemStar(item), GetEngramForgeItemAwake(item));
        }

        /// <summary>
        /// Returns star times StarScore[0] plus awake times AwakonScore[0], with negative inputs
        /// counted as 0. An unknown class id or a missing row gives 0.
        /// </summary>
        public int GetEngramForgeItemScore(int classId, int star, int awake)
        {
            var itemConfig = EngramForgeItemConfigCategory.Instance.Get(classId);
            if (itemConfig == null)
            {
                return 0;
            }

            var cfg = GetConfigByType((int)PlayerScoreType.EngramForgeItem, itemConfig.Quality);
            if (cfg == null)
            {
                return 0;
            }

            var score = GetScoreValue(cfg.StarScore) * Mathf.Max(0, star);
            score += GetScoreValue(cfg.AwakonScore) * Mathf.Max(0, awake);
            return score;
        }

        /// <summary>
        /// Accepts both "classId" and "ClassId", and the lowercase key wins when its value is
        /// positive. The star and awake readers below use the same fallback with "st"/"Star" and
        /// "ak"/"Awake".
        /// </summary>
        public int GetEngramForgeItemClassId(DData item)
        {
            if (item == null)
            {
                return 0;
            }

            var classId = item.QueryInt("classId", 0);
            return classId > 0 ? classId : item.QueryInt("ClassId", 0);
        }

        public int GetEngramForgeItemStar(DData item)
        {
            if (item == null)
            {
                return 0;
            }

            var star = item.QueryInt("st", 0);
            return star > 0 ? star : item.QueryInt("Star", 0);
        }

        public int GetEngramForgeItemAwake(DData item)
        {
            if (item == null)
            {
                return 0;
            }

            var awake = item.QueryInt("ak", 0);
            return awake > 0 ? awake : item.QueryInt("Awake", 0);
        }

        /// <summary>
        /// Reads an array entry with bounds checking and returns 0 for a null array or an index out
        /// of range.
        /// </summary>
        private int GetScoreValue(int[] values, int index = 0)
        {
            if (values == null || index < 0 || index >= values.Length)
            {
                return 0;
            }

            return values[index];
        }

        /// <summary>
        /// Tells the base category which row type to deserialize.
        /// </summary>
        public override Type ConfigType
        {
            get
            {
                return typeof(PlayerCompareConfig);
            }
        }

        /// <summary>
        /// Names the config resource the base category loads.
        /// </summary>
        public override string ConfigFile
        {
            get
            {
                return "PlayerCompareConfig";
            }
        }

        /// <summary>
        /// Publishes this instance only after base.EndInit has run.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
