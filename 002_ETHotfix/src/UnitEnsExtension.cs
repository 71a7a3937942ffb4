/*
 * Extension methods on UnitEns for a player's unit: reading its static config, checking and
 * applying quality upgrades, managing equipment and emblem slots, exporting the unit as DData, and
 * rebuilding its attribute groups. Exports and refreshes read shared state through self.Domain
 * (player, resonance info, thrones, profile, cached hero data). Each Refresh* method finds the
 * cached HeroData, does nothing if there is none, and otherwise clears and rebuilds its own
 * numbered attribute group, so it can be called again without stacking values. SetEquip and
 * SetQuality write the entity first and then trigger the matching refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 玩家英雄对象
    /// </summary>
	public static class UnitEnsExtension
    {
        public static void Awake(this UnitEns self)
        {
            // ConfigQuality keeps the config's base quality and later serves as the floor that
            // SetQuality clamps to. A missing config only logs an error and leaves ConfigQuality
            // unchanged.
            var config = self.Config();
            if (config != null)
            {
                self.ConfigQuality = config.Quality;
                return;
            }
            Log.Error($"不存在单位配置: {self.UnitId}");
        }

        public static void SetEquip(this UnitEns self, EquipType eType, long equipIId)
        {
            // Stores the equipment IID in the slot that matches the type. An unlisted type changes
            // no slot, but the equipment attributes are still rebuilt below.
            switch (eType)
            {
                case EquipType.Weapon:
                    self.Weapon = equipIId;
                    break;
                case EquipType.Clothes:
                    self.Clothes = equipIId;
                    break;
                case EquipType.Helmet:
                    self.Helmet = equipIId;
                    break;
                case EquipType.Shoes:
                    self.Shoes = equipIId;
                    break;
            }

            // The equipment attribute group and set bonuses are recomputed from the new slot
            // contents.
            self.RefreshAllEquips();
        }

        /// <summary>
        /// Checks the materials in matData against the quality-up rule for this unit's force and
        /// current quality. Returns null on success and an error DData on the first failed
        /// requirement. Each requirement uses its own material slot, numbered by index in the order
        /// Self, Appoint, Race, Dimming, Any. Example: Self=[q,1], no Appoint, Race=[q,2,q2,1]
        /// checks slot 0 for the unit itself and slots 1 and 2 for the two race pairs.
        /// </summary>
        public static DData CanQualityUp(this UnitEns self, DData matData)
        {
            var player = self.Domain.Player;
            var qUpInfo = UnitQualityConfigCategory.Instance.GetConfig(self.Config().GetUnitForce(), self.Quality);
            var unitConfig = self.Config();
            if (qUpInfo == null)
            {
                // With no rule for this force and quality, the unit cannot be upgraded, and a
                // generic data error is returned.
                return ResponseUtil.CommonError("Data_Error");
            }

            var index = 0;
            var arr = qUpInfo.Self;
            // Only arr[0] (required quality) and arr[1] (required count) are read. The materials
            // must be copies of this same UnitId.
            if (arr.Length > 1)
            {
                if (!player.CheckQualityUp(self.UnitId, arr[0], UnitRace.None, arr[1], index, matData))
                {
                    return ResponseUtil.CommonError("Unit_QualityUp_UnAvailable");
                }

                // The slot index moves on only after a requirement is checked, so the slots used
                // by the client's matData depend on which requirements this rule has.
                index++;
            }

            arr = qUpInfo.Appoint;
            // This requirement applies only when the unit config names an appointed unit.
            // Materials must be that UnitId.
            if (arr.Length > 1 && unitConfig.Appoint > 0)
            {
                if (!player.CheckQualityUp(unitConfig.Appoint, arr[0], UnitRace.None, arr[1], index, matData))
                {
                    return ResponseUtil.CommonError("Unit_QualityUp_UnAvailable");
                }

                index++;
            }

            arr = qUpInfo.Race;
            if (arr.Length > 1)
            {
                // Race is read as (quality, count) pairs, one material slot per pair. Each
                // material must share this unit's race.
                for (var i = 0; i < arr.Length; i += 2)
                {
                    if (!player.CheckQualityUp(0, arr[i], self.Config().UnitRace, arr[i + 1], index, matData))
                    {
                        return ResponseUtil.CommonError("Unit_QualityUp_UnAvailable");
                    }

                    index++;
                }
            }

            arr = qUpInfo.Dimming;
            if (arr.Length > 1)
            {
                for (var i = 0; i < arr.Length; i += 2)
                {
                    // Same pairing as Race, but materials must match UnitRace.Dimming instead of
                    // this unit's race.
                    if (!player.CheckQualityUp(0, arr[i], UnitRace.Dimming, arr[i + 1], index, matData))
                    {
                        return ResponseUtil.CommonError("Unit_QualityUp_UnAvailable");
                    }

                    index++;
                }
            }

            arr = qUpInfo.Any;
            if (arr.Length > 1)
            {
                // The Any requirement places no UnitId or race limit on the materials, only
                // quality and count.
                if (!player.CheckQualityUp(0, arr[0], UnitRace.None, arr[1], index, matData))
                {
                    return ResponseUtil.CommonError("Unit_QualityUp_UnAvailable");
                }

                index++;
            }

            return null;
        }

        /// <summary>
        /// Checks one material slot of matData. "{index}list" holds hero IIDs to consume and
        /// "{index}dict" maps item-id strings to counts. Heroes plus item counts must add up to
        /// exactly num, and every material must meet the quality, unit and race limits. Example:
        /// num=3 passes with 1 hero IID and {"501":2}, and fails with 1 hero and {"501":3}.
        /// </summary>
        private static bool CheckQualityUp(this Player player, int unitId, int quality, UnitRace race, int num,
            int index, DData matData)
        {
            List<long> unitIds = matData.QueryLongList($"{index}list"); //需要的英雄
            var itemsData = matData.QueryData($"{index}dict"); //道具{id,num}
            // total is nullable. It starts at the number of listed heroes, or null when there is
            // no hero list. A null total never equals num, so a slot with no hero list fails the
            // count check.
            var total = unitIds?.Count;
            if (itemsData is not null)
            {
                foreach (var kv in itemsData)
                {
                    var count = (int) kv.Value;
                    if (count <= 0)
                    {
                        // A zero or negative item count rejects the whole slot, so items cannot be
                        // used to lower the total.
                        return false;
                    }

                    total += count;
                }
            }

            if (total != num)
            {
                return false;
            }

            if (unitIds != null)
            {
                // The same hero IID listed twice would be counted twice toward num, so duplicates
                // are rejected.
                if (unitIds.Distinct().Count() != unitIds.Count)
                {
                    return false;
                }

                for (var i = 0; i < unitIds.Count; i++)
                {
                    var unit = player.GetUnit(unitIds[i]);
                    // Each hero must belong to the player and have exactly the required quality.
                    // Higher quality does not count.
                    if (unit is null || unit.Quality != quality)
                    {
                        return false;
                    }

                    if (unitId > 0 && unit.UnitId != unitId)
                    {
                        return false;
                    }

                    // Race filtering is skipped when race is UnitRace.None (treated as 0 by the >
                    // 0 test).
                    if (race > 0 && !race.IsUnitRaceEqual(unit.Config().UnitRace))
                    {
                        return false;
                    }
                }
            }

            if (itemsData != null)
            {
                foreach (var kv in itemsData)
                {
                    // Dictionary keys are item ids as strings. Each item must be held in
                    // sufficient number and be marked as a unit quality-up item.
                    var itemId = int.Parse(kv.Key);
                    var hasNum = player.GetItemNum(itemId);
                    var itemConfig = ItemConfigCategory.Instance.Get(itemId);
                    if (hasNum < (int) kv.Value || !ItemConfigCategory.Instance.IsUnitQualityUpItem(itemId))
                        return false;

                    if (itemConfig.Quality != quality)
                    {
                        return false;
                    }

                    // Items can never replace a specific UnitId, so any item in a slot that names
                    // a unit fails.
                    if (unitId > 0)
                    {
                        return false;
                    }

                    if (race != UnitRace.None && !race.IsUnitRaceEqual(itemConfig.GetUnitQualityUpItemRace()))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sets quality after clamping it between MaxQuality and ConfigQuality, using the ordering
        /// of IsQualityGreater/IsQualitySmaller. Returns false when the clamped value equals the
        /// current quality, or when isCheck is set and the change is not an upgrade. Only upgrades
        /// notify the player and gift pack logic. Every applied change refreshes grow attributes
        /// and queues a domain message for this IID.
        /// </summary>
        public static bool SetQuality(this UnitEns self, int quality, bool isCheck = true)
        {
            int maxQuality = self.MaxQuality();
            bool isMaxQuality = quality.IsQualityGreater(maxQuality);
            if (isMaxQuality)
            {
                quality = maxQuality;
            }

            var configQuality = self.ConfigQuality;
            var isConfigQuality = quality.IsQualitySmaller(configQuality);
            if (isConfigQuality)
            {
                quality = configQuality;
            }

            var currentQuality = self.Quality;
            if (currentQuality == quality)
            {
                return false;
            }

            bool isUp = quality.IsQualityGreater(currentQuality);
            if (isCheck && !isUp)
            {
                return false;
            }

            if (quality != configQuality || currentQuality != configQuality)
                self.Quality = quality;
            if (isUp)
            {
                // Upgrade side effects run only when quality rises. A downgrade with isCheck=false
                // skips them.
                self.Domain.Player.AfterRefreshUnitQuality(self.Config(), quality);
                SingleComponent<GiftPackComponent>.Instance.TryPushHeroQuality(self.Domain, self);
            }

            self.RefreshGrow();
            var resonanceInfo = self.Domain.Player?.ResonanceInfo;
            // Equipment resonance is refreshed only when this unit currently takes part in
            // resonance and resonance max is unlocked, because the change in quality can alter
            // what it inherits.
            if (resonanceInfo != null
                && self.Domain.Player.IsUnlockResonanceMax()
                && resonanceInfo.UnitInResonance(self.IID))
            {
                resonanceInfo.RefreshEquipResonance(false);
            }

            self.Domain.AddExtraMessage(32, self.IID);
            return true;
        }

        #region 配置

        /// <summary>
        /// 获取静态表数据
        /// </summary>
        public static UnitConfig Config(this UnitEns self)
        {
            // All config-based helpers below call this lookup each time, and none caches the
            // result.
            return UnitConfigCategory.Instance.Get(self.UnitId);
        }

        public static bool IsSS(this UnitEns self)
        {
            return self.Config().IsSS();
        }

        public static bool IsSSS(this UnitEns self)
        {
            return self.Config().IsSSS();
        }

        public static UnitGrowConfig GrowConfig(this UnitEns self)
        {
            return UnitGrowConfigCategory.Instance.Get(self.UnitId);
        }

        public static bool IsCastle(this UnitEns self)
        {
            return self.Config().IsCastle;
        }

        public static bool IsGuard(this UnitEns self)
        {
            return self.Config().UnitType == UnitType.Guard;
        }

        /// <summary>
        /// 角色
        /// </summary>
        public static bool IsLeader(this UnitEns self)
        {
            return self.Config().UnitType == UnitType.Charger;
        }

        public static bool IsHero(this UnitEns self)
        {
            return self.Config().IsHero;
        }

        /// <summary>
        /// 兵团/兵种/独体
        /// </summary>
        public static bool IsPart(this UnitEns self)
        {
            var config = self.Config();
            // Counts as a part if the config type is a part type or is Single.
            return config.UnitType.IsPart() || config.UnitType == UnitType.Single;
        }

        /// <summary>
        /// 兵团/独体
        /// </summary>
        public static bool IsPartEx(this UnitEns self)
        {
            return false;
        }

        public static bool IsNormal(this UnitEns self)
        {
            // Type holds a UnitEnsType value. Only the plain None type counts as normal; trial,
            // map and event variants do not.
            var type = (UnitEnsType) self.Type;
            switch (type)
            {
                case UnitEnsType.None:
                    return true;
                default:
                    return false;
            }
        }

        public static bool CanTakeOn(this UnitEns self)
        {
            // The allowed types match CanTakeOff except HomeGuard, which can be taken off but not
            // put on.
            var type = (UnitEnsType) self.Type;
            switch (type)
            {
                case UnitEnsType.None:
                case UnitEnsType.Trial:
                case UnitEnsType.SecretMap:
                case UnitEnsType.ThemeHero:
                case UnitEnsType.HeroPoetry:
                case UnitEnsType.Maze:
                    return true;
                default:
                    return false;
            }
        }

        public static bool CanTakeOff(this UnitEns self)
        {
            var type = (UnitEnsType) self.Type;
            switch (type)
            {
                case UnitEnsType.None:
                case UnitEnsType.Trial:
                case UnitEnsType.SecretMap:
                case UnitEnsType.HomeGuard:
                case UnitEnsType.ThemeHero:
                case UnitEnsType.HeroPoetry:
                case UnitEnsType.Maze:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 能否装备 装备，共鸣 卸下装备
        /// </summary>
        public static bool CanEquip(this UnitEns self)
        {
            var type = (UnitEnsType) self.Type;
            switch (type)
            {
                case UnitEnsType.None:
                    return true;
                default:
                    return false;
            }
        }

        public static bool CanDevelop(this UnitEns self)
        {
            // Delegates to the int overload, so callers that have only a stored type value can run
            // the same check without an entity.
            return CanDevelop(self.Type);
        }

        public static bool CanDevelop(int type)
        {
            var type1 = (UnitEnsType) type;
            switch (type1)
            {
                case UnitEnsType.None:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsUnlockThrone(this UnitEns self)
        {
            return true;
        }

        /// <summary>
        /// 可显示帮助
        /// </summary>
        public static bool ShowHelp(this UnitEns self)
        {
            return ShowHelp(self.Type);
        }

        /// <summary>
        /// 可显示帮助
        /// </summary>
        public static bool ShowHelp(int type)
        {
            // Help is shown only for these special unit types, the reverse of the None-only checks
            // above.
            var type1 = (UnitEnsType) type;
            switch (type1)
            {
                case UnitEnsType.Tutorial:
                case UnitEnsType.SecretMap:
                case UnitEnsType.ThemeHero:
                case UnitEnsType.HeroPoetry:
                    return true;
                default:
                    return false;
            }
        }

        public static bool CanAssign(this UnitEns self)
        {
            var type = (UnitEnsType) self.Type;
            switch (type)
            {
                case UnitEnsType.None:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        public static int MaxQuality(this UnitEns self)
        {
            // Both quality limits come from the quality table for this UnitId. The stored
            // ConfigQuality plays no part here.
            return UnitQualityConfigCategory.Instance.GetMaxQuality(self.UnitId);
        }

        public static bool IsMaxQuality(this UnitEns self)
        {
            return UnitQualityConfigCategory.Instance.GetIsMaxQuality(self.UnitId, self.Quality);
        }

        public static int GetLinkUnitQuality(this UnitEns self)
        {
            // A linked unit's quality and level replace this unit's own values. When Link does not
            // resolve to a unit, the unit's own values are used.
            var link = self.Domain.GetUnit(self.Link);
            return link?.Quality ?? self.Quality;
        }

        public static int GetLinkUnitLevel(this UnitEns self)
        {
            var link = self.Domain.GetUnit(self.Link);
            return link?.Level ?? self.Level;
        }

        /// <summary>
        /// 英雄自身品质<5时，本体/分身继承的等级（例如共鸣等级）受英雄【最大可用品质】等级上限的约束。
        ///  - 若 inheritedLevel 小于等于该最大可用品质的等级上限，原值返回（即 min）；
        ///  - 否则钳到品质上限对应的等级。
        /// 注意：本方法返回的是共鸣/分身继承的那部分等级，不是英雄自身的 Level。
        /// </summary>
        /// <param name="self">本体英雄实体</param> 
        /// <param name="inheritedLevel">想要赋予/继承的等级（例如共鸣等级）</param>
        public static int ClampInheritedLevel(this UnitEns self, int inheritedLevel)
        {
            // 英雄自身品质已达到/超过分界品质5，继承等级不受封顶约束
            if ((int) self.Config().GetUnitQuality() >= 5)
            {
                // Example: a config quality of 5 or more returns an inherited level of 120
                // unchanged.
                return inheritedLevel;
            }

            var maxQuality = UnitQualityConfigCategory.Instance.GetMaxQuality(self.UnitId);
            var cap = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(self.UnitId, maxQuality);
            // Example: config quality 4, inherited level 120, cap for the highest quality of 80
            // gives 80. An inherited level of 60 stays 60.
            return Math.Min(inheritedLevel, cap);
        }

        /// <summary>
        /// 英雄自身品质<5时，本体/分身继承的等级步直接为0；否则原值返回。
        /// </summary>
        public static int ClampInheritedLevelStep(this UnitEns self, int inheritedLevelStep)
        {
            if ((int) self.Config().GetUnitQuality() < 5)
            {
                return 0;
            }

            return inheritedLevelStep;
        }

        /// <summary>
        /// 【UI 展示用】返回共鸣状态的等级上限：未解锁共鸣上限时为0，
        /// 否则为按 ClampInheritedLevel 钳制后的共鸣等级。
        /// </summary>
        public static int GetResonanceDisplayLimitLevel(this UnitEns self)
        {
            // Returns 0 until resonance max is unlocked. After that, it returns the raw resonance
            // UnitLevel (not the effective level used in exports), clamped the same way.
            if (!self.Domain.Player.IsUnlockResonanceMax())
            {
                return 0;
            }
            return self.ClampInheritedLevel(self.Domain.ResonanceInfo.UnitLevel);
        }


        // 获取灵界羁绊技能等级
        public static int GetSpiritRealmLinkSkillLevel(this UnitEns self)
        {
            // The three spirit-realm getters return 0 both when no link is set and when the linked
            // IID no longer resolves, so callers treat 0 as no link.
            if (self.SpiritRealmLink <= 0)
            {
                return 0;
            }

            var linkUnit = self.Domain.GetUnit(self.SpiritRealmLink);
            if (linkUnit == null)
            {
                return 0;
            }

            // The link skill level depends only on the linked unit's quality.
            return UnitLinkSkillConfigCategory.Instance.GetSkillLv(linkUnit.Quality);
        }

        // 获取灵界羁绊单位品质
        public static int GetSpiritRealmLinkQuality(this UnitEns self)
        {
            if (self.SpiritRealmLink <= 0)
            {
                return 0;
            }

            var linkUnit = self.Domain.GetUnit(self.SpiritRealmLink);
            if (linkUnit == null)
            {
                return 0;
            }

            return linkUnit.Quality;
        }

        // 获取灵界羁绊单位UnitId
        public static int GetSpiritRealmLinkUnitId(this UnitEns self)
        {
            if (self.SpiritRealmLink <= 0)
            {
                return 0;
            }

            var linkUnit = self.Domain.GetUnit(self.SpiritRealmLink);
            if (linkUnit == null)
            {
                return 0;
            }

            return linkUnit.UnitId;
        }

        public static DData ExportForTeam(this UnitEns self)
        {
            var data = new DData();
            // The team export writes into a fresh DData through the overload below.
            self.ExportForTeam(data);
            return data;
        }

        /// <summary>
        /// Builds the team export and adds full equipment data. When custom Equips exist,
        /// ExportForTeam has already written them as "eqs", so the owned-equipment lookup runs only
        /// when there is no custom data.
        /// </summary>
        public static DData ExportFull(this UnitEns self)
        {
            var data = new DData();
            self.ExportForTeam(data);
            if (self.Equips is null)
            {
                // Order is Weapon, Clothes, Shoes, Helmet. Empty slots (IID 0) are skipped below.
                var iids = self.GetEquipIIDs();
                if (iids != null && iids.Count > 0)
                {
                    var eqData = new DData();
                    for (int i = 0; i < iids.Count; i++)
                    {
                        var iid = iids[i];
                        if (iid > 0)
                        {
                            var eq = self.Domain.GetHeroEquip(iid);
                            if (eq is null)
                            {
                                // An IID that the domain cannot resolve is logged and left out, so
                                // the export still succeeds with fewer entries.
                                Log.Error($"[{SingleComponent<UnitHelper>.Instance.GetUnitTopName(self.UnitId)}]尝试获取未拥有的装备：{iid}");
                            }
                            else
                            {
                                // Entries are keyed by the equipment's Index, not by its IID.
                                eqData.Add(eq.Index, eq.GetReadOnlyData());
                            }
                        }
                    }

                    data.Set("eqs", eqData);
                }
            }

            return data;
        }

        /// <summary>
        /// Writes the fields a team view needs. The short keys we/ce/se/he hold equipment IIDs, and
        /// es1-es4 hold emblem slots that GetEmblem and SetEmblem also use. Later blocks can
        /// overwrite earlier keys: the Link block replaces ResonateLv and ResonateLvStep set by the
        /// resonance block, and replaces Quality with the linked unit's quality.
        /// </summary>
        public static void ExportForTeam(this UnitEns self, DData data)
        {
            data.Set("IID", self.IID);
            data.Set("UnitId", self.UnitId);
            data.Set("Level", self.Level);
            data.Set("Advance", self.Advance);
            data.Set("Quality", self.Quality);
            data.Set("we", self.Weapon);
            data.Set("ce", self.Clothes);
            data.Set("se", self.Shoes);
            data.Set("he", self.Helmet);
            data.Set("es1", self.EmblemSlot1);
            data.Set("es2", self.EmblemSlot2);
            data.Set("es3", self.EmblemSlot3);
            data.Set("es4", self.EmblemSlot4);
            data.Set("Awaken", self.Awaken);

            var tempEquips = self.Equips;
            if (tempEquips is not null)
            {
                data.SetData("eqs", tempEquips);
            }

            // The resonance block runs only for hero configs that currently resonate. Level and
            // level step are clamped separately, because the step is zeroed below quality 5 rather
            // than capped.
            if (self.Domain.Player.IsUnlockResonance() && self.Config().IsHero && CheckUnitInResonance(self))
            {
                //解锁共鸣了并且本体在共鸣期间，分身继承以共鸣等级继承
                var resonanceLevel = self.Domain.ResonanceInfo.GetEffectiveUnitLevel();
                var resonanceStep = self.Domain.ResonanceInfo.GetEffectiveUnitLevelStep();
                // 共鸣继承也要按英雄最大允许的品质/等级做钳制
                var clampedLevel = self.ClampInheritedLevel(resonanceLevel);
                var clampedStep = self.ClampInheritedLevelStep(resonanceStep);
                data.Set("ResonateLv", clampedLevel);
                data.Set("ResonateLvStep", clampedStep);
                data.Set("ResonateLimitLv", self.GetResonanceDisplayLimitLevel());
            }

            if (self.Link > 0)
            {
                // When the linked unit resonates, this unit inherits the effective resonance
                // level. Otherwise it inherits the linked unit's own level and step. In both cases
                // the limits come from this unit's config, not the linked unit's.
                var resonanceUnit = self.Domain.UnitContainer.GetUnit(self.Link);
                if (CheckUnitInResonance(resonanceUnit))
                {
                    // 分身 + 共鸣继承同样的品质/等级钳制
                    data.Set("ResonateLv", self.ClampInheritedLevel(self.Domain.ResonanceInfo.GetEffectiveUnitLevel()));
                    data.Set("ResonateLvStep", self.ClampInheritedLevelStep(self.Domain.ResonanceInfo.GetEffectiveUnitLevelStep()));
                    data.Set("ResonateLimitLv", self.GetResonanceDisplayLimitLevel());
                }
                else
                {
                    // 分身继承 link 单位的等级与等级步，同样做钳制
                    data.Set("ResonateLv", self.ClampInheritedLevel(resonanceUnit.Level));
                    data.Set("ResonateLvStep", self.ClampInheritedLevelStep(resonanceUnit.LevelStep));
                }
                // 导出 link 单位的品质
                data.Set("Quality", resonanceUnit.Quality);
            }

            // 导出灵界羁绊信息
            if (self.SpiritRealmLink > 0)
            {
                // Spirit-realm keys are written only when the link resolves. A stale link IID adds
                // nothing.
                var spiritRealmLinkedUnit = self.Domain.UnitContainer.GetUnit(self.SpiritRealmLink);
                if (spiritRealmLinkedUnit != null)
                {
                    data.Set("SpiritRealmLinked", spiritRealmLinkedUnit.IID);
                    // 导出灵界羁绊单位品质，用于客户端显示
                    data.Set("SpiritRealmLinkQuality", spiritRealmLinkedUnit.Quality);
                    // 导出灵界羁绊单位UnitId，用于客户端显示
                    data.Set("SpiritRealmLinkUnitId", spiritRealmLinkedUnit.UnitId);
                }
            }
        }

        public static DData ExportForShow(this UnitEns self)
        {
            var data = new DData();
            self.ExportForShow(data);
            return data;
        }

        /// <summary>
        /// A lighter export than ExportForTeam with no equipment or step data. Level and Quality
        /// are written last from this unit's own fields, so, unlike the team export, a linked unit
        /// shows its own quality here. Dress comes from the profile by UnitId.
        /// </summary>
        public static void ExportForShow(this UnitEns self, DData data)
        {
            data.Set("UnitId", self.UnitId);

            if (self.Domain.Player.IsUnlockResonance() && self.Config().IsHero && CheckUnitInResonance(self))
            {
                //解锁共鸣了并且本体在共鸣期间，分身继承以共鸣等级继承
                var resonanceLevel = self.Domain.ResonanceInfo.GetEffectiveUnitLevel();
                // 跟 team 一致，继承的共鸣等级受英雄最大品质/等级钳制
                var clampedLevel = self.ClampInheritedLevel(resonanceLevel);
                data.Set("ResonateLv", clampedLevel);
                data.Set("ResonateLimitLv", self.GetResonanceDisplayLimitLevel());
            }

            if (self.Link > 0)
            {
                var resonanceUnit = self.Domain.UnitContainer.GetUnit(self.Link);
                if (CheckUnitInResonance(resonanceUnit))
                {
                    data.Set("ResonateLv", self.ClampInheritedLevel(self.Domain.ResonanceInfo.GetEffectiveUnitLevel()));
                }
                else
                {
                    data.Set("ResonateLv", self.ClampInheritedLevel(resonanceUnit.Level));
                }
            }

            // 导出灵界羁绊信息
            if (self.SpiritRealmLink > 0)
            {
                var spiritRealmLinkedUnit = self.Domain.UnitContainer.GetUnit(self.SpiritRealmLink);
                if (spiritRealmLinkedUnit != null)
                {
                    data.Set("SpiritRealmLinked", spiritRealmLinkedUnit.IID);
                    // 导出灵界羁绊单位品质，用于客户端显示
                    data.Set("SpiritRealmLinkQuality", spiritRealmLinkedUnit.Quality);
                    // 导出灵界羁绊单位UnitId，用于客户端显示
                    data.Set("SpiritRealmLinkUnitId", spiritRealmLinkedUnit.UnitId);
                }
            }

            data.Set("Level", self.Level);
            data.Set("Quality", self.Quality);
            data.Set("Dress", self.Domain.Profile.GetDress(self.UnitId));
        }

        public static DData ExportBastData(this UnitEns self, int level, int quality)
        {
            var data = new DData();
            self.ExportBastData(data, level, quality);
            return data;
        }

        /// <summary>
        /// Uses the given level and quality instead of the unit's current values, which lets a
        /// caller export the same unit with other stats.
        /// </summary>
        public static void ExportBastData(this UnitEns self, DData data, int level, int quality)
        {
            data.Set("IID", self.IID);
            data.Set("UnitId", self.UnitId);
            data.Set("Level", level);
            data.Set("Quality", quality);
        }

        private static bool CheckUnitInResonance(UnitEns unit)
        {
            // Resonance membership is held by the domain per IID, not on the unit.
            return unit.Domain.IsResonate(unit.IID);
        }

        /// <summary>
        /// 检查紋章槽位是否开放
        /// </summary>
        public static bool CheckEmblemSlot(int quality, int slot, int castleLv)
        {
            // Slots 0 and 1 depend only on quality. Slots 2 and 3 also need castle level 45 or
            // higher. Quality is compared with IsQualityGreaterOrEqual, not with >=. Any other
            // slot number is closed.
            switch (slot)
            {
                case 0:
                    return quality.IsQualityGreaterOrEqual(41);
                case 1:
                    return quality.IsQualityGreaterOrEqual(43);
                case 2:
                    return castleLv >= 45 && quality.IsQualityGreaterOrEqual(42);
                case 3:
                    return castleLv >= 45 && quality.IsQualityGreaterOrEqual(51);
                default:
                    return false;
            }
        }

        #region 紋章

        /// <summary>
        /// 获取单位紋章
        /// </summary>
        public static long GetEmblem(this UnitEns self, int slot)
        {
            // Slot is zero-based but the keys are one-based: slot 0 reads "es1", which is the
            // property EmblemSlot1.
            return self.GetLong($"es{slot + 1}");
        }

        /// <summary>
        /// 获取单位紋章数量
        /// </summary>
        public static int GetEmblemCount(this UnitEns self)
        {
            int count = 0;
            // A slot counts as filled when its IID is positive.
            if (self.EmblemSlot1 > 0) count++;
            if (self.EmblemSlot2 > 0) count++;
            if (self.EmblemSlot3 > 0) count++;
            if (self.EmblemSlot4 > 0) count++;
            return count;
        }

        /// <summary>
        /// 设置单位紋章
        /// </summary>
        public static void SetEmblem(this UnitEns self, int slot, long emblem)
        {
            self.SetLong($"es{slot + 1}", emblem);
        }

        /// <summary>
        /// 替换单位紋章
        /// </summary>
        public static void ReplaceEmblem(this UnitEns self, long oldEmblem, long newEmblem)
        {
            // A non-positive old emblem is ignored, so an empty slot can never be matched and
            // overwritten. Only the first slot holding oldEmblem is replaced.
            if (oldEmblem <= 0) return;

            if (self.EmblemSlot1 == oldEmblem) { self.EmblemSlot1 = newEmblem; return; }
            if (self.EmblemSlot2 == oldEmblem) { self.EmblemSlot2 = newEmblem; return; }
            if (self.EmblemSlot3 == oldEmblem) { self.EmblemSlot3 = newEmblem; return; }
            if (self.EmblemSlot4 == oldEmblem) { self.EmblemSlot4 = newEmblem; return; }
        }

        /// <summary>
        /// 获取单位紋章实体
        /// </summary>
        public static EmblemEns GetEmblemEns(this UnitEns self, int slot)
        {
            // With no domain attached, there is no emblem store to resolve the IID against.
            if (self.Domain == null) return null;

            var emblem = GetEmblem(self, slot);
            return self.Domain.Emblems.Get(emblem);
        }

        /// <summary>
        /// 获取单位紋章位置
        /// </summary>
        public static int GetEmblemSlot(this UnitEns self, long emblem)
        {
            // Returns the zero-based slot (matching GetEmblem) or -1 when the emblem is not
            // equipped.
            if (self.EmblemSlot1 == emblem) return 0;
            if (self.EmblemSlot2 == emblem) return 1;
            if (self.EmblemSlot3 == emblem) return 2;
            if (self.EmblemSlot4 == emblem) return 3;
            return -1;
        }

        #endregion

        #region Equip

        /// <summary>
        /// 是否存在该类型装备
        /// </summary>
        public static bool ExistEquip(this UnitEns self, EquipType eType)
        {
            // Custom Equips data, keyed by the EquipType name, counts as present even when the
            // stored slot IID is 0.
            var tempEquips = self.Equips;
            if (tempEquips != null && tempEquips.ContainsKey(eType.ToString()))
            {
                return true;
            }

            long iid = 0;
            switch (eType)
            {
                case EquipType.Weapon:
                    iid = self.Weapon;
                    break;
                case EquipType.Clothes:
                    iid = self.Clothes;
                    break;
                case EquipType.Helmet:
                    iid = self.Helmet;
                    break;
                case EquipType.Shoes:
                    iid = self.Shoes;
                    break;
            }

            // An unlisted EquipType leaves iid at 0 and so reports no equipment.
            return iid != 0;
        }

        /// <summary>
        /// 获取装备ID
        /// </summary>
        public static long GetEquip(this UnitEns self, EquipType eType)
        {
            long eid = 0;
            switch (eType)
            {
                case EquipType.Weapon:
                    eid = self.Weapon;
                    break;
                case EquipType.Clothes:
                    eid = self.Clothes;
                    break;
                case EquipType.Helmet:
                    eid = self.Helmet;
                    break;
                case EquipType.Shoes:
                    eid = self.Shoes;
                    break;
            }

            return eid;
        }

        /// <summary>
        /// Resolution order: custom Equips data (only when containCustom is true), then the owned
        /// equipment for the stored slot IID, then, if still missing and the unit resonates, the
        /// player's resonance equipment for that slot.
        /// </summary>
        public static HeroEquipEns GetEquipEns(this UnitEns self, EquipType eType, bool containCustom = true)
        {
            if (containCustom && self.Equips != null)
            {
                var key = eType.ToString();
                var data = self.Equips.QueryData(key);
                if (data is not null)
                {
                    // Custom data builds a new HeroEquipEns from the stored DData, attached to
                    // this unit's IID.
                    return EquipEnsExtension.GenerateHeroEquip(self.IID, data);
                }
            }

            if (self.Domain is null)
            {
                return null;
            }

            var equip = self.Domain.GetHeroEquip(self.GetEquip(eType));
            if (equip == null && self.Domain.IsResonate(self.IID))
            {
                equip = self.Domain.Player.GetUnitResonanceEquip(self.IID, eType);
            }

            return equip;
        }

        public static List<long> GetEquipIIDs(this UnitEns self)
        {
            return new List<long>()
            {
                self.Weapon,
                self.Clothes,
                self.Shoes,
                self.Helmet
            };
        }

        public static int GetEquipAmount(this UnitEns self)
        {
            int amount = 0;
            if (self.ExistEquip(EquipType.Weapon)) amount += 1;
            if (self.ExistEquip(EquipType.Clothes)) amount += 1;
            if (self.ExistEquip(EquipType.Helmet)) amount += 1;
            if (self.ExistEquip(EquipType.Shoes)) amount += 1;

            return amount;
        }

        public static int GetNormalAndResonanceEquipAmount(this UnitEns self)
        {
            int amount = 0;
            // Same as GetEquipAmount, but a slot also counts when the player has resonance
            // equipment for it. Each type counts at most once.
            if (self.ExistEquip(EquipType.Weapon) || self.Domain.Player.GetUnitResonanceEquip(self.IID, EquipType.Weapon) != null) amount += 1;
            if (self.ExistEquip(EquipType.Clothes) || self.Domain.Player.GetUnitResonanceEquip(self.IID, EquipType.Clothes) != null) amount += 1;
            if (self.ExistEquip(EquipType.Helmet) || self.Domain.Player.GetUnitResonanceEquip(self.IID, EquipType.Helmet) != null) amount += 1;
            if (self.ExistEquip(EquipType.Shoes) || self.Domain.Player.GetUnitResonanceEquip(self.IID, EquipType.Shoes) != null) amount += 1;

            return amount;
        }

        /// <summary>
        /// Counts equipped pieces, custom and resonance ones included through GetEquipEns, whose
        /// quality is at least the given one.
        /// </summary>
        public static int GetIsEquipQuality(this UnitEns self, int quality, Player player)
        {
            int amount = 0;
            var equipTypes = GlobalConstant.EquipTypes;
            for (int i = 0; i < equipTypes.Length; i++)
            {
                var equip = self.GetEquipEns(equipTypes[i]);
                if (equip is not null && equip.GetQuality().IsQualityGreaterOrEqual(quality))
                {
                    amount++;
                }
            }

            return amount;
        }

        #endregion

        public static HeroData GetHeroData(this UnitEns self)
        {
            // Reads the cached HeroData. When it is null, every Refresh* below returns without
            // changes.
            var hero = self.Domain.CacheUnits.GetHero(self.IID);
            return hero;
        }

        /// <summary>
        /// 刷新英雄属性
        /// </summary>
        public static void RefreshUnitAttr(this UnitEns self)
        {
            // Rebuilds every attribute group that this file owns. Each step clears its own group
            // first, so the order matters only where groups share the same keys.
            self.RefreshGrow();
            self.RefreshAllEquips();
            self.RefreshThrone();
            self.RefreshHoly();
            self.RefreshDress();
            self.RefreshEmblem();
            self.RefreshAwaken();
            self.RefreshSpiritRealmLink();
        }

        public static void RefreshGrow(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            hero.RefreshGrowAttr();
        }

        public static void RefreshResonance(this UnitEns self)
        {
            // Only grow, equipment and holy item attributes are rebuilt. Resonance affects these
            // and not throne, dress, emblem, awaken or spirit-realm groups.
            self.RefreshGrow();
            self.RefreshAllEquips();
            self.RefreshHoly();
        }

        /// <summary>
        /// 刷新装备套装属性
        /// </summary>
        public static void RefreshAllEquips(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            // Group 111 holds both per-piece equipment attributes and set bonuses, so it is
            // cleared once before all pieces are added again.
            hero.Groups.Clear(111L);
            var equips = new List<HeroEquipEns>();
            // The pooled dictionary and list are shared by every piece's RefreshEquip call and are
            // returned in finally, even if a config lookup throws.
            var attrs = Pools.GetDict<string, Fix64>();
            var keys = Pools.GetList<string>();
            try
            {
                var equipTypes = GlobalConstant.EquipTypes;
                for (int i = 0, length = equipTypes.Length; i < length; i++)
                {
                    var curEquip = self.GetEquipEns(equipTypes[i]);
                    if (curEquip is null)
                    {
                        continue;
                    }

                    self.RefreshEquip(curEquip, hero, attrs, keys);
                    equips.Add(curEquip);
                }

                // Set bonuses are computed from the full list of pieces collected above. Only the
                // first value of each bonus tuple is applied.
                var allEquipGroupAttr = EquipGroupAttrConfigCategory.Instance.GetEquipGroupAttrs(equips);
                if (allEquipGroupAttr != null)
                {
                    foreach (var (key, (value, _, _)) in allEquipGroupAttr)
                    {
                        hero.Groups.Refresh(111L, key, value);
                    }
                }
            }
            finally
            {
                Pools.Release(keys);
                Pools.Release(attrs);
            }
        }

        private static void RefreshEquip(this UnitEns self, HeroEquipEns curEquip, HeroData heroData,
            Dictionary<string, Fix64> attrs, List<string> attrKeys)
        {
            curEquip.BuildEquipAttrs(attrs, attrKeys);
            foreach (var (key, value) in attrs)
            {
                var isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(key);
                // Non-integer attributes are stored in hundredths in config. Example: a raw value
                // of 250 becomes 2.5.
                heroData.Groups.Refresh(111L, key, isInt ? value : value / 100f);
            }
        }
        /// <summary>
        /// 刷新圣物
        /// </summary>
        public static void RefreshHoly(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            // Both the holy attribute group and the core group are cleared here. Core attributes
            // are rebuilt only in the resonance branches below, so a unit outside resonance keeps
            // no core attributes.
            hero.Groups.Clear(112L);
            hero.Groups.Clear(117L);
            var holy = self.Domain.GetHolyItem(self.UnitId);
            // -1 means no holy item and skips the attribute block below.
            var holyLv = holy?.Level ?? -1;

            if (self.Domain.ResonanceInfo.CheckResonanceHolyItem(self.UnitId))
            {
                // The core level applies only once the resonance holy level reaches 40. Below
                // that, core level 0 is looked up.
                self.RefreshHolyItemCoreAttr(holyLv,
                    self.Domain.ResonanceInfo.HolyLevel >= 40
                        ? self.Domain.ResonanceInfo.HolyCoreLevel
                        : 0);
            }
            else if (self.Domain.ResonanceInfo.CheckHolyItem(self.UnitId))
            {
                var resonanceSlot = self.Domain.ResonanceInfo.GetHolySlot(self.UnitId);
                // Inside a resonance holy slot, the shared resonance holy level replaces the
                // unit's own holy level. Outside a slot the level becomes -1 and no holy
                // attributes are applied.
                holyLv = resonanceSlot >= 0 ? self.Domain.ResonanceInfo.GetHolyLevel() : -1;
                self.RefreshHolyItemCoreAttr(holyLv,
                    self.Domain.ResonanceInfo.HolyLevel >= 40
                        ? self.Domain.ResonanceInfo.HolyCoreLevel
                        : 0);
            }


            if (holyLv >= 0)
            {
                var attr = AttribCfg.Create();
                attr.AttribType = 112L;
                attr.IsEvent = true;

                // Keys and values are parallel arrays for the given level. Empty keys and zero
                // values are skipped.
                var (attrKey, attrValues) = HolyItemConfigCategory.Instance.GetAllAttrForLevel(self.UnitId, holyLv);
                if (attrKey != null && attrKey.Length > 0)
                {
                    for (var i = 0; i < attrKey.Length; i++)
                    {
                        var key = attrKey[i];
                        var value = attrValues[i];
                        if (!string.IsNullOrEmpty(key) && value != 0)
                        {
                            // The one AttribCfg is reused for each attribute, so its fields are
                            // reset every time, and it is disposed once after the loop.
                            attr.SubKey = 0;
                            attr.KeyStr = key;
                            attr.Value = Fix64.New(value);
                            hero.Groups.RefreshGroup(attr.KeyStr, attr);
                        }
                    }

                }

                attr.Dispose();
            }
        }


        public static void RefreshHolyItemCoreAttr(this UnitEns self, int holyLevel, int coreLevel)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            // The core group is cleared before the level checks, so a call with a negative holy
            // level or an unknown core level leaves no core attributes behind.
            hero.Groups.Clear(117L);
            if (holyLevel < 0)
            {
                return;
            }

            var coreLv = HolyItemResonanceLvConfigCategory.Instance.Get(coreLevel);
            if (coreLv is null)
            {
                return;
            }

            var attribCfg = AttribCfg.Create();

            attribCfg.AttribType = 117L;
            attribCfg.IsEvent = true;

            var attrs = coreLv.GetAttrs();
            foreach (var kv in attrs)
            {
                attribCfg.SubKey = 0;
                attribCfg.KeyStr = kv.Key;
                attribCfg.Value = kv.Value;

                hero.Groups.RefreshGroup(attribCfg.KeyStr, attribCfg);
            }

            attribCfg.Dispose();
        }

        public static void RefreshThrone(this UnitEns self)
        {
            #region 王座属性

            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            //清空旧王座属性
            hero.Groups.Clear(113L);
            //刷新新王座属性
            var throne = self.Domain.Thrones
                .GetUnitThrone(self.IID);
            // A missing throne or a negative throne level leaves group 113 empty. The injected
            // throne, looked up by throne.Inject, feeds into the attributes built by AppendAttrs.
            if (throne is not null && throne.Level >= 0)
            {
                var attrs = Pools.GetDict<string, Fix64>();

                try
                {
                    throne.AppendAttrs(self.Domain.Thrones.Get(throne.Inject), attrs);

                    var tempGroup = hero.Groups.GetGroup(113L, true);
                    tempGroup.Clear();

                    foreach (var (k, v) in attrs)
                    {
                        tempGroup.SetAttr(k, v);
                    }
                }
                finally
                {
                    Pools.Release(attrs);
                }
            }

            #endregion
        }

        public static void RefreshEmblem(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            // Group 116 is reused and cleared rather than removed. It then sums attributes from
            // all four zero-based slots.
            var attr = hero.Groups.GetGroup(116L, true);
            attr.Clear();

            for (int i = 0; i < 4; i++)
            {
                var emblem = self.GetEmblemEns(i);
                if (emblem is not null)
                {
                    RefreshEmblemAttr(attr, emblem);
                }
            }
        }

        private static void RefreshEmblemAttr(AttrGroup attr, EmblemEns emblem)
        {
            if (emblem is not null)
            {
                var emblemData = emblem.GetConfig();
                // Each of the three attributes is scaled by (1 + emblem.Attr) / 100. Example:
                // AttrValue 500 with Attr 0.2 adds 500 * 1.2 / 100 = 6.
                attr.AddAttr(emblemData.Attr1,
                    emblemData.AttrValue1 * (Fix64.one + emblem.Attr) / Fix64.hundred);
                attr.AddAttr(emblemData.Attr2,
                    emblemData.AttrValue2 * (Fix64.one + emblem.Attr) / Fix64.hundred);
                attr.AddAttr(emblemData.Attr3,
                    emblemData.AttrValue3 * (Fix64.one + emblem.Attr) / Fix64.hundred);
                if (emblem.CD > 0)
                {
                    // Cooldown is stored in hundredths. Example: CD 150 adds 1.5 to SkillCD.
                    attr.AddAttr("SkillCD", emblem.CD / Fix64.hundred);
                }
            }
        }

        public static void RefreshDress(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            var attr = hero.Groups.GetGroup(114L, true);
            attr.Clear();
            var unitDress = UnitDressConfigCategory.Instance.GetUnitDress(self.UnitId);
            if (unitDress != null)
            {
                foreach (var v in unitDress)
                {
                    // Only dresses the profile owns, checked by SaveKey, add their wear bonuses,
                    // whether or not they are being worn.
                    if (self.Domain.Profile.GetHaveDress(v.SaveKey))
                    {
                        var list = v.GetWearAdd();
                        foreach (var (key, value) in list)
                        {
                            attr.SetAttr(key, (Fix64) value);
                        }
                    }
                }
            }
        }

        public static void RefreshAwaken(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            hero.Groups.Clear(115L);
            var config = UnitAwakenHeroConfigCategory.Instance.GetCongfig(self.UnitId, self.Awaken);

            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                if (config != null)
                {
                    // BassValue is read as Hp, Atk, Defend at indexes 0-2. The single BassPer
                    // value goes to all three percent attributes.
                    attrs.Add("Hp", (Fix64) config.BassValue[0]);
                    attrs.Add("Atk", (Fix64) config.BassValue[1]);
                    attrs.Add("Defend", (Fix64) config.BassValue[2]);
                    attrs.Add("G_AtkPercent", (Fix64) config.BassPer);
                    attrs.Add("G_DefPercent", (Fix64) config.BassPer);
                    attrs.Add("G_HpPercent", (Fix64) config.BassPer);
                }

                var jobConfig = UnitAwakenHeroConfigCategory.Instance.GetJobConfig(self.UnitId, self.Awaken);
                if (jobConfig != null && !string.IsNullOrEmpty(jobConfig.JobAttr))
                {
                    // AddValue is used instead of Add because the job attribute may name a key
                    // already filled above, which Dictionary.Add would reject with an exception.
                    attrs.AddValue(jobConfig.JobAttr, (Fix64) jobConfig.JobValue);
                }

                var attr = hero.Groups.GetGroup(115L, true);
                attr.Clear();
                foreach (var kv in attrs)
                {
                    attr.SetAttr(kv.Key, kv.Value);
                }
            }
            finally
            {
                Pools.Release(attrs);
            }
        }

        public static void RefreshSpiritRealmLink(this UnitEns self)
        {
            var hero = self.GetHeroData();
            if (hero is null)
            {
                return;
            }

            var attr = hero.Groups.GetGroup(118L, true);
            attr.Clear();

            var linkedQuality = self.GetSpiritRealmLinkQuality();
            var linkedUnitId = self.GetSpiritRealmLinkUnitId();
            
            // Attributes apply only when the link resolves. Both getters return 0 when there is no
            // link or the linked unit is missing.
            if (linkedQuality > 0 && linkedUnitId > 0)
            {
                // 获取灵界羁绊单位的 unitForce（势力）
                var selfConfig = UnitConfigCategory.Instance.Get(linkedUnitId);
                if (selfConfig != null)
                {
                    // 获取灵界羁绊属性配置
                    var linkAttrConfig = SpiritRealmLinkAttrConfigCategory.Instance.GetConfig(
                        selfConfig.GetUnitForce(), linkedQuality);
                    
                    if (linkAttrConfig != null && linkAttrConfig.StarBuff1 != null)
                    {
                        for (int i = 0; i < linkAttrConfig.StarBuff1.Length; i++)
                        {
                            var buffKey = linkAttrConfig.StarBuff1[i];
                            if (string.IsNullOrEmpty(buffKey))
                            {
                                continue;
                            }
                            
                            var isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(buffKey);
                            // StarValue1 is paired with StarBuff1 by index. A missing value counts
                            // as zero and is skipped. Non-integer attributes are divided by 100,
                            // so 150 becomes 1.5.
                            var value = linkAttrConfig.StarValue1 != null && i < linkAttrConfig.StarValue1.Length 
                                ? (isInt ? linkAttrConfig.StarValue1[i] : linkAttrConfig.StarValue1[i] / Fix64.hundred) 
                                : Fix64.zero;
                            
                            if (value != Fix64.zero)
                            {
                                attr.SetAttr(buffKey, value);
                            }
                        }
                    }
                }
            }
        }
    }
}
