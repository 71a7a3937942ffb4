/*
 * Extension methods that turn configuration tables and saved progress data into entries of an
 * AttrGroups container, one method per source of bonuses such as collections, steles, VIP, bless,
 * zodiac, fishing and engram forge. They use two write styles. Some take or build an AttribCfg and
 * send each name/value pair through the private RefreshAttr into GlobalAttrHelper.Invoke. Others
 * fetch an AttrGroup by AttributeType and write to it directly with SetAttr or AddAttr. Methods
 * that receive an AttribCfg from the caller never clear anything, so the caller sets AttribType
 * and owns clearing and disposal; many config values are whole-number percentages divided by 100
 * when GlobalAttrHelper reports the attribute as non-integer.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class ExtTeamAttrHelper
    {
        /// <summary>
        /// Adds the bonuses of one collection item to groups through the caller's cfg. An inactive
        /// item, an ID with no config, or a config marked Disable contributes nothing. BaseAttr
        /// entries are applied before FixedAttr, both scaled by the item's Star and Level. Any
        /// exception is logged with the item's ID and name and swallowed, so it does not reach the
        /// caller.
        /// </summary>
        public static void RefreshCollection(this AttrGroups groups, AttribCfg cfg, CollectionEns collection, Func<GlobalAttrRequire, int> attrCallback)
        {
            try
            {
                if (!collection.IsActive)
                {
                    return;
                }

                var conf = CollectionConfigCategory.Instance.Get(collection.ID);

                if (conf == null || conf.Disable)
                {
                    return;
                }

                RefreshCollectionAttr(groups, cfg, conf.BaseAttr, collection.Star, collection.Level, attrCallback);

                RefreshCollectionAttr(groups, cfg, conf.FixedAttr, collection.Star, collection.Level, attrCallback);
            }
            catch (Exception e)
            {
                Log.Error($"收藏品[{collection.ID}_{SingleComponent<ItemHelper>.Instance.GetItemName(collection.ID)}]刷新属性错误\n{e}");
            }
        }


        /// <summary>
        /// Pushes a single precomputed value under attr with the caller's cfg; failures are logged
        /// and swallowed as in RefreshCollection.
        /// </summary>
        public static void RefreshCollectValue(this AttrGroups groups, AttribCfg cfg, Fix64 value, string attr)
        {
            try
            {
                RefreshAttr(groups, cfg, value, attr);
            }
            catch (Exception e)
            {
                Log.Error($"收藏品[{attr}_{value}]刷新属性错误\n{e}");
            }
        }

        /// <summary>
        /// Looks up each attribute ID in the collection attribute table and applies its value for
        /// the given level and star. IDs with no config are skipped, as are attributes the player
        /// attribute table reports as player attributes, so those are never written here. A null or
        /// empty ID array does nothing.
        /// </summary>
        private static void RefreshCollectionAttr(AttrGroups groups, AttribCfg cfg, int[] attrIds, int star, int level, Func<GlobalAttrRequire, int> attrCallback)
        {
            if (attrIds == null || attrIds.Length == 0)
            {
                return;
            }

            foreach (var attrId in attrIds)
            {
                var config = CollectionAttrConfigCategory.Instance.Get(attrId) as CollectionAttrConfig;

                if (config == null)
                {
                    continue;
                }

                if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(config.Attr))
                {
                    continue;
                }

                var value = config.GetValue(level, star);

                // Condition-type entries are multiplied by an integer factor: a base value of 10
                // with a multiplier of 3 becomes 30, while a multiplier of 0 gives 0 and the value
                // > 0 test below drops it, so an unmet condition adds nothing.
                if (config.Type == ArtifactAttrType.Condition)
                {
                    value = CalculateConditionAttr(star, value, config, attrCallback);
                }

                if (value > 0)
                {
                    RefreshAttr(groups, cfg, value, config.Attr);
                }
            }
        }
        /// <summary>
        /// Applies every attribute of the stele node at key: the map config resolves key to a node
        /// type, and that node's config supplies name/value pairs. Any exception during lookup or
        /// apply is caught and logged using the map, x and y extracted from key.
        /// </summary>
        public static void RefreshCollectionStele(this AttrGroups groups, AttribCfg cfg, int key)
        {
            try
            {
                var nodeType = CollectionSteleMapConfigCategory.Instance.GetMapNodeType(key);
                var config = CollectionSteleNodeConfigCategory.Instance.Get(nodeType);
                var attrs = config.GetAttrs();
                foreach (var attr in attrs)
                {
                    RefreshAttr(groups, cfg, attr.Value, attr.Key);
                }
            }
            catch (Exception e)
            {
                Log.Error($"收藏品方碑节点:[{key.GetMap()}_{key.GetX()}_{key.GetY()}]刷新属性错误\n{e}");
            }
        }

        /// <summary>
        /// Returns value multiplied by the integer factor GlobalAttrHelper.GetMultiply derives from
        /// the condition config referenced by attrCfg.Cond, attrCfg.Require and the star-dependent
        /// limit from GetLimit(star). A null attrCallback selects the overload without a callback;
        /// otherwise the callback is passed through to it.
        /// </summary>
        public static Fix64 CalculateConditionAttr(int star, Fix64 value, CollectionAttrConfig attrCfg, Func<GlobalAttrRequire, int> attrCallback)
        {
            var require = CollectionConditionConfigCategory.Instance.GetCollectionCondition(attrCfg.Cond);
            int multiply = 0;

            if (attrCallback == null)
            {
                multiply = SingleComponent<GlobalAttrHelper>.Instance.GetMultiply(require, attrCfg.Require, attrCfg.GetLimit(star));
            }
            else
            {
                multiply = SingleComponent<GlobalAttrHelper>.Instance.GetMultiply(require, attrCfg.Require, attrCfg.GetLimit(star), attrCallback);
            }

            value *= multiply;
            return value;
        }

        /// <summary>
        /// Replaces the attributes of attribType with the pairs in attrs. A null or empty
        /// dictionary returns before Clear, so the previous values of that type are kept rather
        /// than wiped.
        /// </summary>
        public static void RefreshShapeAttr(this AttrGroups groups, long attribType, Dictionary<string, Fix64> attrs)
        {
            if (attrs == null || attrs.Count <= 0)
                return;

            groups.Clear(attribType);

            // The cfg is created locally and disposed by the using block after all pairs are
            // applied; RefreshAttr overwrites its per-attribute fields on each pass, so one
            // instance serves the whole loop.
            using (AttribCfg cfg = AttribCfg.Create())
            {
                cfg.AttribType = attribType;
                cfg.IsEvent = true;
                foreach (var kv in attrs)
                {
                    RefreshAttr(groups, cfg, kv.Value, kv.Key);
                }
            }
        }


        /// <summary>
        /// Applies the battle attributes of the AdventureConfig row for level under
        /// AttributeType.Vip. Nothing is cleared first, and a missing row or an empty list leaves
        /// groups unchanged.
        /// </summary>
        public static void RefreshVipAttr(this AttrGroups groups, int level)
        {
            AdventureConfig config = AdventureConfigCategory.Instance.Get(level);
            if (config != null)
            {
                List<AttrInfo> AttrList = config.GetBattleAttrs();
                if (AttrList != null && AttrList.Count > 0)
                {
                    using (AttribCfg cfg = AttribCfg.Create())
                    {
                        cfg.AttribType = AttributeType.Vip;
                        cfg.IsEvent = true;

                        foreach (AttrInfo cfginfo in AttrList)
                        {
                            RefreshAttr(groups, cfg, cfginfo.Value, cfginfo.Attr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Bless group from level alone with SetAttr: flat Hp grows by 300 per level,
        /// and Atk, Def and Res by 20 per level.
        /// </summary>
        public static void RefreshBlessAttr(this AttrGroups groups, int level)
        {
            AttrGroup group = groups.GetGroup(AttributeType.Bless, true);
            group.Clear();
            group.SetAttr("Hp", level * 300);
            group.SetAttr("Atk", level * 20);
            group.SetAttr("Def", level * 20);
            group.SetAttr("Res", level * 20);
            // level / 25 is integer division before the float divide, so the percent steps up by
            // 0.01 every 25 levels: level 60 gives 60 / 25 = 2, then 0.02. Any level below 25
            // gives 0, and the three percent attributes are not set at all.
            float percent = level / 25 / 100f;
            if (percent > 0)
            {
                group.SetAttr("G_AtkPercent", percent);
                group.SetAttr("G_DefendPercent", percent);
                group.SetAttr("G_HpPercent", percent);
            }
        }

        /// <summary>
        /// Adds the zodiac attributes for group and level, prefixing each name with the job's
        /// string form. Integer attributes are added as stored; others are divided by 100, so a
        /// stored 5 becomes 0.05. AddAttr is used without clearing the group first.
        /// </summary>
        public static void RefreshZodiac(this AttrGroups attrGroups, long attributeType, UnitJob job, int group, int level)
        {
            ZodiacAttrConfig config = ZodiacAttrConfigCategory.Instance.GetConfig(group, level);
            if (config.Infos != null)
            {
                AttrGroup attrGroup = attrGroups.GetGroup(attributeType, true);
                foreach (var attr in config.Infos)
                {
                    bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attr.Attr);
                    attrGroup.AddAttr($"{job}{attr.Attr}", isInt ? attr.Value : attr.Value / 100f);
                }
            }
        }

        /// <summary>
        /// Same as the job overload, but uses the fixed prefix Hero instead of a job name.
        /// </summary>
        public static void RefreshZodiac(this AttrGroups attrGroups, long attributeType, int group, int level)
        {
            ZodiacAttrConfig config = ZodiacAttrConfigCategory.Instance.GetConfig(group, level);
            if (config.Infos != null)
            {
                AttrGroup attrGroup = attrGroups.GetGroup(attributeType, true);
                foreach (var attr in config.Infos)
                {
                    bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attr.Attr);
                    attrGroup.AddAttr($"Hero{attr.Attr}", isInt ? attr.Value : attr.Value / 100f);
                }
            }
        }

        /// <summary>
        /// Rebuilds the Picture group from picture. A null dictionary returns before the Clear and
        /// keeps the old values, while an empty one clears the group. Each value is passed as its
        /// int_value rather than as the Fix64 itself.
        /// </summary>
        public static void RefreshPictureAttr(this AttrGroups attrs, Dictionary<string, Fix64> picture)
        {
            if (picture == null)
                return;
            AttrGroup self = attrs.GetGroup(AttributeType.Picture, true);
            self.Clear();
            foreach (var pair in picture)
            {
                self.AddAttr(pair.Key, pair.Value.int_value);
            }
        }


        /// <summary>
        /// Same flow as RefreshCollectionStele, but against the origin altar map and node tables.
        /// </summary>
        public static void RefreshOriginAltar(this AttrGroups groups, AttribCfg cfg, int key)
        {
            try
            {
                var nodeType = OriginAltarMapConfigCategory.Instance.GetMapNodeType(key);
                var config = OriginAltarNodeConfigCategory.Instance.Get(nodeType);
                var attrs = config.GetAttrs();
                foreach (var attr in attrs)
                {
                    RefreshAttr(groups, cfg, attr.Value, attr.Key);
                }
            }
            catch (Exception e)
            {
                Log.Error($"起源圣坛节点:[{key.GetMap()}_{key.GetX()}_{key.GetY()}]刷新属性错误\n{e}");
            }
        }

        /// <summary>
        /// Shared funnel for the cfg-based methods: resets SubKey to 0 and writes the value and
        /// attribute name into the caller's cfg before GlobalAttrHelper.Invoke applies it. Because
        /// cfg is changed in place, after the call it still holds the last pair written.
        /// </summary>
        private static void RefreshAttr(AttrGroups groups, AttribCfg cfg, Fix64 value, string attr)
        {
            cfg.SubKey = 0;
            cfg.Value = value;
            cfg.KeyStr = attr;
            SingleComponent<GlobalAttrHelper>.Instance.Invoke(groups, cfg);
        }

        /// <summary>
        /// Applies a race bonus config directly to battleData rather than to an AttrGroups. Both
        /// attributes are added with AttrOperatorType.Plus under one subkey built from
        /// AttributeKindType.Race and the config Id. A null config, or a null or empty attribute
        /// name, skips the matching write; exceptions are logged with the config Id and swallowed.
        /// </summary>
        public static void RefreshRaceBonus(BattleData battleData, UnitRaceBonusConfig config)
        {
            try
            {
                if (config == null) return;

                var subkey = AttrType.BuildKey(AttributeKindType.Race, config.Id);

                if (config.AttrType1 != null && config.AttrType1 != string.Empty)
                {
                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(battleData, config.AttrType1, AttrOperatorType.Plus, config.Value1, subkey);
                }

                if (config.AttrType2 != null && config.AttrType2 != string.Empty)
                {
                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(battleData, config.AttrType2, AttrOperatorType.Plus, config.Value2, subkey);
                }
            }
            catch (Exception)
            {
                Log.Error($"尝试刷新UnitRaceBonusConfig种族加成属性失败：【configID:{config?.Id}】");
            }
        }

        /// <summary>
        /// Sums, over every part entry, the Hp, Atk and Def additions UnitPowerConfig gives for the
        /// key parsed as an int and the value cast to int. It then writes the three totals as hero
        /// percent attributes of HeroPart. Example: two parts with Hp additions 0.05 and 0.03 yield
        /// HeroG_HpPercent 0.08. A key that is not an integer makes int.Parse throw, and nothing
        /// here catches it.
        /// </summary>
        public static void RefreshPartAddtionAttr(this AttrGroups groups, DData partData)
        {
            // A null partData returns before Clear, so the previous HeroPart values remain.
            if (partData == null)
                return;

            groups.Clear(AttributeType.HeroPart);

            Fix64 hp = 0, atk = 0, def = 0;
            foreach (var kv in partData)
            {
                hp += UnitPowerConfigCategory.Instance.GetAddition(int.Parse(kv.Key), (int)kv.Value, UnitAttribute.Hp);
                atk += UnitPowerConfigCategory.Instance.GetAddition(int.Parse(kv.Key), (int)kv.Value, UnitAttribute.Atk);
                def += UnitPowerConfigCategory.Instance.GetAddition(int.Parse(kv.Key), (int)kv.Value, UnitAttribute.Def);
            }

            groups.RefreshGroup("HeroG_HpPercent", hp, AttributeType.HeroPart);
            groups.RefreshGroup("HeroG_AtkPercent", atk, AttributeType.HeroPart);
            groups.RefreshGroup("HeroG_DefendPercent", def, AttributeType.HeroPart);
        }


        /// <summary>
        /// Builds the HeroEngine group from lv. The level table's five flat additions go under hero
        /// keys, then every step config that GetCompliances returns for lv adds its one or two
        /// named attributes. A level of zero or below returns before the group is touched, so
        /// whatever it held stays.
        /// </summary>
        public static void RefreshEngineAttr(this AttrGroups attr, int lv)
        {
            if (lv <= 0)
                return;

            AttrGroup attrGroup = attr.GetGroup(AttributeType.HeroEngine, true);
            attrGroup.Clear();

            var (hp, atn, inte, def, res) = EngineLevelConfigCategory.Instance.GetAddition(lv);
            attrGroup.AddAttr("HeroHp", hp);
            attrGroup.AddAttr("HeroAtn", atn);
            attrGroup.AddAttr("HeroInt", inte);
            attrGroup.AddAttr("HeroDef", def);
            attrGroup.AddAttr("HeroRes", res);

            // A step with an empty Attr1 or Attr2 skips that slot.
            var configs = EngineStepConfigCategory.Instance.GetCompliances(lv);
            foreach (var config in configs)
            {
                if (!string.IsNullOrEmpty(config.Attr1))
                    attrGroup.AddAttr(config.Attr1, config.Value1);
                if (!string.IsNullOrEmpty(config.Attr2))
                    attrGroup.AddAttr(config.Attr2, config.Value2);
            }
        }

        /// <summary>
        /// Rebuilds the Dress group from dic; null keeps the old values, and an empty dictionary
        /// clears the group.
        /// </summary>
        public static void RefreshDressAttr(this AttrGroups attrs, Dictionary<string, Fix64> dic)
        {
            if (dic == null)
                return;
            AttrGroup self = attrs.GetGroup(AttributeType.Dress, true);
            self.Clear();
            foreach (var pair in dic)
            {
                self.AddAttr(pair.Key, pair.Value);
            }
        }
        /// <summary>
        /// Same rebuild as RefreshDressAttr, for the Appellation group.
        /// </summary>
        public static void RefreshAppellationAttr(this AttrGroups attrs, Dictionary<string, Fix64> dic)
        {
            if (dic == null)
                return;
            AttrGroup self = attrs.GetGroup(AttributeType.Appellation, true);
            self.Clear();
            foreach (var pair in dic)
            {
                self.AddAttr(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Same rebuild as RefreshDressAttr, for the PlayerImage group.
        /// </summary>
        public static void RefreshPlayerImageAttr(this AttrGroups attrs, Dictionary<string, Fix64> dic)
        {
            if (dic == null)
                return;
            AttrGroup self = attrs.GetGroup(AttributeType.PlayerImage, true);
            self.Clear();
            foreach (var pair in dic)
            {
                self.AddAttr(pair.Key, pair.Value);
            }
        }


        /// <summary>
        /// Rebuilds the CastlePeakFairyMountain group with flat and percent attack and hp from the
        /// CastlePeakGod row for lv. An lv of zero or below leaves the group untouched, while a
        /// missing row leaves it cleared and empty.
        /// </summary>
        public static void RefreshCastlePeakGodAttr(this AttrGroups attr, int lv)
        {
            if (lv <= 0)
                return;

            AttrGroup attrGroup = attr.GetGroup(AttributeType.CastlePeakFairyMountain, true);
            attrGroup.Clear();

            var config = CastlePeakGodConfigCategory.Instance.Get(lv);
            if (config != null)
            {
                attrGroup.AddAttr("HeroAtk", config.Atk);
                attrGroup.AddAttr("HeroG_AtkPercent", config.AtkP);
                attrGroup.AddAttr("HeroHp", config.Hp);
                attrGroup.AddAttr("HeroG_HpPercent", config.HpP);
            }
        }

        /// <summary>
        /// Rebuilds the WorldTree group from up to six name/value slots of the row for lv, skipping
        /// slots whose name is empty. As above, lv &lt;= 0 leaves the group as it was, and a
        /// missing row leaves it empty.
        /// </summary>
        public static void RefreshWorldTreeAttr(this AttrGroups attr, int lv)
        {
            if (lv <= 0)
                return;

            AttrGroup attrGroup = attr.GetGroup(AttributeType.WorldTree, true);
            attrGroup.Clear();
            var config = WorldTreeConfigCategory.Instance.Get(lv);
            if (config != null)
            {
                if (!string.IsNullOrEmpty(config.Attr1))
                {
                    attrGroup.AddAttr(config.Attr1, config.Value1);
                }

                if (!string.IsNullOrEmpty(config.Attr2))
                {
                    attrGroup.AddAttr(config.Attr2, config.Value2);
                }

                if (!string.IsNullOrEmpty(config.Attr3))
                {
                    attrGroup.AddAttr(config.Attr3, config.Value3);
                }

                if (!string.IsNullOrEmpty(config.Attr4))
                {
                    attrGroup.AddAttr(config.Attr4, config.Value4);
                }

                if (!string.IsNullOrEmpty(config.Attr5))
                {
                    attrGroup.AddAttr(config.Attr5, config.Value5);
                }

                if (!string.IsNullOrEmpty(config.Attr6))
                {
                    attrGroup.AddAttr(config.Attr6, config.Value6);
                }
            }
        }

        /// <summary>
        /// Same replacement as RefreshShapeAttr, with the cfg disposed by an explicit call after
        /// the loop instead of by using.
        /// </summary>
        public static void RefreshThroneAttr(this AttrGroups groups, long attribType, Dictionary<string, Fix64> attrs)
        {
            if (attrs == null || attrs.Count <= 0)
                return;
            groups.Clear(attribType);
            var cfg = AttribCfg.Create();
            {
                cfg.AttribType = attribType;
                cfg.IsEvent = true;
                foreach (var kv in attrs)
                {
                    RefreshAttr(groups, cfg, kv.Value, kv.Key);
                }
            }
            cfg.Dispose();
        }


        /// <summary>
        /// Clears attribType first, so, unlike RefreshShapeAttr, a null or empty attrs wipes the
        /// type instead of keeping it. Otherwise each pair is applied through RefreshAttr with
        /// IsEvent set.
        /// </summary>
        public static void RefreshEngineTalent(this AttrGroups groups, long attribType, Dictionary<string, Fix64> attrs)
        {
            groups?.Clear(attribType);

            if (attrs != null && attrs.Count > 0)
            {
                groups.Clear(attribType);

                using (AttribCfg cfg = AttribCfg.Create())
                {
                    cfg.AttribType = attribType;
                    cfg.IsEvent = true;
                    foreach (var kv in attrs)
                    {
                        RefreshAttr(groups, cfg, kv.Value, kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Fish group from the fish level row, scaling every attribute by (1 +
        /// AttrValue / 100) of the rod star row fetched at star + 1, so star 0 reads row 1. The
        /// group is cleared before the level lookup, so a missing level row leaves it empty.
        /// </summary>
        public static void RefreshFishingAttr(this AttrGroups groups, int level, int star)
        {
            AttrGroup group = groups.GetGroup(AttributeType.Fish, true);
            group.Clear();
            var config = FishLevelConfigCategory.Instance.Get(level);
            if (config == null)
                return;

            var starConfig = FishRodStarConfigCategory.Instance.Get(star + 1);
            var attrs = config.GetAttrs();
            foreach (var attr in attrs)
            {
                group.SetAttr(attr.Key, attr.Value * (1 + starConfig.AttrValue / 100));
            }
        }

        /// <summary>
        /// Same star scaling for the FishRod group using the rod level table; the star row is
        /// fetched before the level row is checked.
        /// </summary>
        public static void RefreshFishRodAttr(this AttrGroups groups, int level, int star)
        {
            AttrGroup group = groups.GetGroup(AttributeType.FishRod, true);
            group.Clear();
            var starConfig = FishRodStarConfigCategory.Instance.Get(star + 1);
            var config = FishRodLevelConfigCategory.Instance.Get(level);
            if (config != null)
            {
                var attrs = config.GetAttrs();
                foreach (var attr in attrs)
                {
                    group.SetAttr(attr.Key, attr.Value * (1 + starConfig.AttrValue / 100));
                }
            }
        }

        /// <summary>
        /// Replaces attribType with attrs, multiplying each value by a factor. The factor is 1 when
        /// VER.EnableFishAtlasAttrRate is off; otherwise it is 1 + FishAtlasAttrRate of the star
        /// row at star + 1. Example: a rate of 0.2 turns a value of 50 into 60. Null or empty attrs
        /// only clears the type.
        /// </summary>
        public static void RefreshFishsAttr(this AttrGroups groups, long attribType, Dictionary<string, Fix64> attrs, int star)
        {
            groups?.Clear(attribType);

            if (attrs != null && attrs.Count > 0)
            {
                groups.Clear(attribType);
                var starConfig = FishRodStarConfigCategory.Instance.Get(star + 1);
                Fix64 factor = VER.EnableFishAtlasAttrRate ? starConfig.FishAtlasAttrRate + 1 : 1;

                using (AttribCfg cfg = AttribCfg.Create())
                {
                    cfg.AttribType = attribType;
                    cfg.IsEvent = true;
                    foreach (var kv in attrs)
                    {
                        RefreshAttr(groups, cfg, kv.Value * factor, kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Title group from the title level row, dividing non-integer attributes by
        /// 100. A missing row leaves the group cleared.
        /// </summary>
        public static void RefreshTitleLevelAttr(this AttrGroups groups, int level)
        {
            AttrGroup group = groups.GetGroup(AttributeType.Title, true);
            group.Clear();
            var config = TitleLevelConfigCategory.Instance.Get(level);
            if (config == null)
                return;

            var attrs = config.GetAttrs();
            foreach (var attr in attrs)
            {
                bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attr.Key);
                group.SetAttr(attr.Key, isInt ? attr.Value : attr.Value / 100f);
            }
        }
        /// <summary>
        /// Clears attribType and, when attrs has entries, re-applies them through RefreshAttr with
        /// IsEvent set.
        /// </summary>
        public static void RefreshDroneAttr(this AttrGroups groups, long attribType, Dictionary<string, Fix64> attrs)
        {
            groups?.Clear(attribType);

            if (attrs != null && attrs.Count > 0)
            {
                using (AttribCfg cfg = AttribCfg.Create())
                {
                    cfg.AttribType = attribType;
                    cfg.IsEvent = true;
                    foreach (var kv in attrs)
                    {
                        RefreshAttr(groups, cfg, kv.Value, kv.Key);
                    }
                }
            }
        }
        /// <summary>
        /// 刷新刻印锻炉等级加成
        /// </summary>
        public static void RefreshEngramForgeAttr(this AttrGroups attr, int lv)
        {
            // A level of zero or below clears the EngramForge type and stops. Higher levels
            // rebuild it from the first three BaseAttr entries as flat hero Hp, Atk and Defend. A
            // missing row, or a BaseAttr shorter than three, leaves the group cleared.
            if (lv <= 0)
            {
                attr?.Clear(AttributeType.EngramForge);
                return;
            }

            AttrGroup attrGroup = attr.GetGroup(AttributeType.EngramForge, true);
            attrGroup.Clear();

            var config = EngramForgeBattleLevelConfigCategory.Instance.Get(lv);
            if (config?.BaseAttr != null && config.BaseAttr.Length >= 3)
            {
                attrGroup.AddAttr("HeroHp", config.BaseAttr[0]);
                attrGroup.AddAttr("HeroAtk", config.BaseAttr[1]);
                attrGroup.AddAttr("HeroDefend", config.BaseAttr[2]);
            }
        }

        /// <summary>
        /// 刷新刻印制作场加成
        /// </summary>
        public static void RefreshEngramForgeDrawAttr(this AttrGroups attr, int lv)
        {
            // Same shape as RefreshEngramForgeAttr, except the three BaseAttr entries are divided
            // by Fix64.hundred, so a stored 15 becomes 0.15.
            if (lv <= 0)
            {
                attr?.Clear(AttributeType.EngramForgeDraw);
                return;
            }

            AttrGroup attrGroup = attr.GetGroup(AttributeType.EngramForgeDraw, true);
            attrGroup.Clear();

            var config = EngramForgeInfoExtension.GetDrawLevelConfig(lv);
            if (config?.BaseAttr != null && config.BaseAttr.Length >= 3)
            {
                // 百分比加成
                attrGroup.AddAttr("HeroG_HpPercent", config.BaseAttr[0] / Fix64.hundred);
                attrGroup.AddAttr("HeroG_AtkPercent", config.BaseAttr[1] / Fix64.hundred);
                attrGroup.AddAttr("HeroG_DefendPercent", config.BaseAttr[2] / Fix64.hundred);
            }
        }

        /// <summary>
        /// 刷新刻印物品加成
        /// </summary>
        public static void RefreshEngramForgeItemAttr(this AttrGroups attr, List<DData> list)
        {
            // Rebuilds EngramForgeItem by adding, per item, base attributes, special attributes
            // and rolled entries. The group is cleared even when list is null or empty, so no
            // items means no bonus.
            AttrGroup attrGroup = attr.GetGroup(AttributeType.EngramForgeItem, true);
            attrGroup.Clear();

            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Items whose classId has no config are skipped entirely, including their
                    // entries.
                    int classId = item.QueryInt("classId", 0);

                    var config = EngramForgeItemConfigCategory.Instance.Get(classId);
                    if (config == null)
                        continue;

                    // The item's effective star is st plus ak, each defaulting to 0. It selects
                    // both the quality/star attribute row and the column of each entry's value
                    // array.
                    int totalStar = item.QueryInt("st", 0) + item.QueryInt("ak", 0);

                    // 获取物品基础属性加成
                    var attrConfig = EngramForgeItemAttrConfigCategory.Instance.GetConfig(config.Quality, totalStar);
                    if (attrConfig?.BaseAttr != null && attrConfig.BaseAttr.Length >= 3)
                    {
                        attrGroup.AddAttr("HeroHp", attrConfig.BaseAttr[0]);
                        attrGroup.AddAttr("HeroAtk", attrConfig.BaseAttr[1]);
                        attrGroup.AddAttr("HeroDefend", attrConfig.BaseAttr[2]);

                        // 特殊属性加成
                        if (attrConfig.SpecialAttr != null && attrConfig.SpecialValue != null)
                        {
                            // Special names and values are paired by index up to the shorter
                            // array; empty names and zero values are skipped.
                            int minLength = Math.Min(attrConfig.SpecialAttr.Length, attrConfig.SpecialValue.Length);
                            for (int i = 0; i < minLength; i++)
                            {
                                string attrName = attrConfig.SpecialAttr[i];
                                Fix64 attrValue = attrConfig.SpecialValue[i];
                                if (!string.IsNullOrEmpty(attrName) && attrValue != 0)
                                {
                                    // 判断是否为整数属性
                                    bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attrName);
                                    attrGroup.AddAttr(attrName, isInt ? attrValue : attrValue / Fix64.hundred);
                                }
                            }
                        }
                    }

                    // 词条加成
                    var attrData = item.QueryData("attrs");
                    if (attrData != null)
                    {
                        // Each of the config's EntryNum entries reads its pool index from a{i} and
                        // its level index from l{i}. The pool index picks an attribute name from
                        // the quality's pool, and level index + 1 picks the entry row.
                        string[] attrPool = EngramForgeInfoExtension.GetEngramForgeAttrPool(config.Quality);

                        for (int i = 0; i < config.EntryNum; i++)
                        {
                            int poolIndex = attrData.QueryInt($"a{i}", 0);
                            int lvIndex = attrData.QueryInt($"l{i}", 0);

                            // 获取属性名称和数值
                            if (attrPool != null && poolIndex >= 0 && poolIndex < attrPool.Length)
                            {
                                string attrName = attrPool[poolIndex];
                                var entryConfig = EngramForgeEntryConfigCategory.Instance.Get(lvIndex + 1);

                                Fix64[] values = entryConfig?.QueryFix64Array(attrName);
                                // The value array is indexed by totalStar - 1, so totalStar must
                                // be within 1..Length. With st 2 and ak 1, totalStar 3 reads
                                // values[2]; a totalStar of 0 adds nothing for any entry.
                                if (values != null && totalStar > 0 && totalStar <= values.Length)
                                {
                                    bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attrName);
                                    var value = values[totalStar - 1];
                                    attrGroup.AddAttr(attrName, isInt ? value : value / Fix64.hundred);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 刷新刻印自定义加成
        /// </summary>
        public static void RefreshEngramForgeCustomAttr(this AttrGroups attr, DData data)
        {
            // A null data clears the EngramForgeCustom type and stops. Otherwise each custom
            // config's level stored in data picks Value1..Value5. Configs marked isSlot or with
            // level 0 or below add nothing, and a level above 5 matches no case and keeps the
            // Value1 default. Names and values are paired by index up to the shorter array, with
            // non-integer attributes divided by 100.
            if (data == null)
            {
                attr?.Clear(AttributeType.EngramForgeCustom);
                return;
            }

            AttrGroup attrGroup = attr.GetGroup(AttributeType.EngramForgeCustom, true);
            attrGroup.Clear();

            foreach (var config in EngramForgeCustomConfigCategory.Instance.Values)
            {
                int level = EngramForgeInfo.CustomLevelValue.Get(data, config.Id);
                if (level > 0 && !config.isSlot)
                {
                    Fix64[] value = config.Value1;
                    switch (level)
                    {
                        case 1:
                            value = config.Value1;
                            break;
                        case 2:
                            value = config.Value2;
                            break;
                        case 3:
                            value = config.Value3;
                            break;
                        case 4:
                            value = config.Value4;
                            break;
                        case 5:
                            value = config.Value5;
                            break;
                    }

                    if (config.Attr != null && value != null)
                    {
                        int minLength = Math.Min(config.Attr.Length, value.Length);
                        for (int i = 0; i < minLength; i++)
                        {
                            string attrName = config.Attr[i];
                            if (!string.IsNullOrEmpty(attrName))
                            {
                                bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attrName);
                                attrGroup.AddAttr(attrName, isInt ? value[i] : value[i] / Fix64.hundred);
                            }
                        }
                    }
                }
            }
        }
    }
}
