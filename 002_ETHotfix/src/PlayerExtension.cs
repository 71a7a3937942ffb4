/*
 * Extension methods on Player, Role, ProfitData and CollectionEns that rebuild attribute bonuses,
 * move castle experience and level, and handle item use. FixPlayerAttrs clears ProfitData and
 * replays collection and adventure attributes with the reset flag, so one-shot entries (bonus
 * grants, unlocks) are not granted again. Most Player overloads forward to a Role method of the
 * same name. UseItem checks the item, then hands off to a per-type handler (soul stones, chips,
 * shapes, boxes). Each handler reports through out parameters whether the item could be used and
 * how many to deduct, and UseItem then deducts through CostItem. The throne methods keep a
 * per-throne list of unit IIDs by slot, with 0 marking an empty slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        public const string PushNotificationKey = "push_noti";

        /// <summary>
        /// Player entry point; the rebuild happens on the owning Role.
        /// </summary>
        public static void FixPlayerAttrs(this Player self)
        {
            self.Role.FixPlayerAttrs();
        }

        /// <summary>
        /// ProfitData.Reset must run first because every later step adds onto ProfitData; without
        /// it, each call would stack another copy of the same bonuses.
        /// </summary>
        public static void FixPlayerAttrs(this Role self)
        {
            self.ProfitData.Reset();

            // 刷新收藏品属性
            if (self.Collections != null && self.IsUnlock((int)UnlockType.CollectionSite))
            {
                // Collections count only when the CollectionSite unlock is held, and then only
                // those with IsActive set.
                foreach (CollectionEns collection in self.Collections.Values)
                {
                    if (collection.IsActive) 
                    {
                        var config = CollectionConfigCategory.Instance.Get(collection.ID);
                        // Applies the flat values (upLevel 0) first, then the star growth on top.
                        // Example: Value 5, Grow 2, star 3 gives 5 + 2*3 = 11 for that attribute,
                        // before any condition multiplier.
                        collection.RefreshNormalAttr(config.BaseAttr, 0, true);
                        collection.RefreshNormalAttr(config.FixedAttr, 0, true);
                        int star = collection.Star;
                        if (star > 0)
                        {
                            collection.RefreshNormalAttr(config.BaseAttr, star, true);
                            collection.RefreshNormalAttr(config.FixedAttr, star, true);
                        }
                    }
                }
            }

            // 刷新冒险家奖励
            var level = self.Charge.Level;
            // Applies every adventure config whose Id is at or below the charge level. It relies
            // on the configs being iterated in ascending Id order, because the first larger Id
            // ends the loop. Example: level 3 applies Ids 1, 2, 3 and stops at 4.
            foreach (var config in AdventureConfigCategory.Instance.Values)
            {
                if (level < config.Id)
                    break;

                // reset is true here, so ExtBonus and ExtUnlock entries are skipped during a
                // rebuild and only plain attributes are re-added.
                self.RefreshAdventureAttr(config, true);
            }
        }

        /// <summary>
        /// For each attribute id, the value is the config's Value when upLevel is 0, or
        /// Grow*upLevel otherwise, so flat and star parts need separate calls. Condition-type
        /// attributes are scaled by a multiplier from GlobalAttrHelper. Only ids that
        /// PlayerAttrConfigCategory recognises as player attributes reach ProfitData.
        /// </summary>
        public static void RefreshNormalAttr(this CollectionEns self, int[] attrIds, int upLevel, bool reset = false)
        {
            foreach (var attrId in attrIds)
            {
                var attrConfig = CollectionAttrConfigCategory.Instance.Get(attrId) as CollectionAttrConfig;
                // Example: Grow 1.5 at upLevel 4 gives 6; at upLevel 0 the flat Value is used
                // instead.
                Fix64 value = upLevel > 0 ? attrConfig.Grow * upLevel : attrConfig.Value;
                if (attrConfig.Type == ArtifactAttrType.Condition)
                {
                    var require = CollectionConditionConfigCategory.Instance.GetCollectionCondition(attrConfig.Cond);
                    // The multiplier is computed against the owning role (Domain), the collection
                    // condition, the required amount and a limit that depends on the collection's
                    // current star.
                    var multy = SingleComponent<GlobalAttrHelper>.Instance.GetMultiply(self.Domain, require, attrConfig.Require, attrConfig.GetLimit(self.Star));
                    value *= multy;
                    // Stores the multiplier per condition on the collection, alongside scaling the
                    // value.
                    self.SetConditionLevel((int)require, multy);
                }

                // Attributes that are not player attributes are dropped silently, including
                // condition ones that have already had their level recorded.
                if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(attrConfig.Attr))
                {
                    self.Domain.ProfitData.RefreshAttr(attrConfig.Attr, value, attrConfig.Item, "收藏品属性", (int)RewardInfo.MagicType.Collection);
                }
            }
        }

        /// <summary>
        /// A null or empty attribute list does nothing. Each entry goes through
        /// ProfitData.RefreshAttr with magic type 0, and reset decides whether ExtBonus and
        /// ExtUnlock entries fire.
        /// </summary>
        public static void RefreshAdventureAttr(this Role role, AdventureConfig config, bool reset = false)
        {
            var attrs = config.GetAttrs();
            if (attrs == null || attrs.Count <= 0) return;

            // 属性奖励
            var self = role.ProfitData;
            foreach (AttrInfo attr in attrs)
            {
                self.RefreshAttr(attr, "冒险家属性", 0, reset);
            }
        }

        /// <summary>
        /// Re-adds the attribute of every power chip level from 1 up to the current level. Levels
        /// without a config are skipped. Example: level 3 adds the configs for 1, 2 and 3.
        /// </summary>
        public static void ResetPowerChipAttr(this Role self)
        {
            for (var i = 1; i <= self.PowerChip.Level; i++)
            {
                var config = PowerChipConfigCategory.Instance.Get(i);
                if (config != null)
                {
                    self.ProfitData.AddAttr(config.Attr, config.AttrValue);
                }
            }
        }

        public static void RefreshPowerChipAttr(this Player self, PowerChipConfig config)
        {
            self.Role.RefreshPowerChipAttr(config);
        }

        /// <summary>
        /// Incremental variant for a single chip level. It adds nothing if Attr is null or is not a
        /// registered player attribute.
        /// </summary>
        public static void RefreshPowerChipAttr(this Role self, PowerChipConfig config)
        {
            if (config.Attr == null) return;

            if (!PlayerAttrConfigCategory.Instance.IsPlayerAttr(config.Attr)) return;

            self.ProfitData.AddAttr(config.Attr, config.AttrValue);
        }

        public static void RefreshPowerChipScienceAttr(this Player self, PowerChipScienceConfig config)
        {
            self.Role.RefreshPowerChipScienceAttr(config);
        }

        /// <summary>
        /// Same gatekeeping as the power chip variant, applied to a science config.
        /// </summary>
        public static void RefreshPowerChipScienceAttr(this Role self, PowerChipScienceConfig config)
        {
            if (config.Attr == null) return;

            if (!PlayerAttrConfigCategory.Instance.IsPlayerAttr(config.Attr)) return;

            self.ProfitData.AddAttr(config.Attr, config.AttrValue);
        }

        /// <summary>
        /// Dispatches on the attribute name. ExtBonus grants Value of item Item and ExtUnlock
        /// unlocks id Value; both need a positive Value and are skipped when reset is set, so a
        /// rebuild can replay them safely. Any other name is added to ProfitData only if it is a
        /// registered player attribute.
        /// </summary>
        public static void RefreshAttr(this ProfitData self, AttrInfo data, string logFrom, int magicType, bool reset = false)
        {
            switch (data.Attr)
            {
                case "ExtBonus":
                    {
                        if (!reset && data.Value > 0 && data.Item > 0)
                            self.Domain.GiveBonus(data.Item, data.Value.int_value, logFrom, magicType);
                    }
                    break;

                case "ExtUnlock":
                    {
                        if (!reset && data.Value > 0)
                            self.Domain.DoUnlock(data.Value.int_value);
                    }
                    break;

                default:
                    {
                        var role = self.Domain;
                        if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(data.Attr))
                        {
                            // For explore attributes, ExploreBalance(true) runs both before and
                            // after AddAttr, so the balance is computed once with the old value
                            // and once with the new one.
                            role.PreRefreshSpecialAttr(data.Attr);
                            self.AddAttr(data.Attr, data.Value);
                            role.RefreshSpecialAttr(data.Attr);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Convenience overload that wraps the loose fields in an AttrInfo. It also runs the
        /// pre-refresh hook itself, so an explore attribute taking the default branch triggers
        /// ExploreBalance one extra time before the add.
        /// </summary>
        public static void RefreshAttr(this ProfitData self, string attr, Fix64 value, int item, string logFrom, int magicType, bool reset = false)
        {
            var role = self.Domain;
            role.PreRefreshSpecialAttr(attr);
            // The AttrInfo is disposed as soon as RefreshAttr returns, so nothing downstream
            // should hold on to it.
            using (var data = AttrInfo.Create(attr, value, item))
                self.RefreshAttr(data, logFrom, magicType, reset);
        }

        /// <summary>
        /// Called before an attribute changes; only explore attributes trigger work.
        /// </summary>
        private static void PreRefreshSpecialAttr(this Role self, string key)
        {
            if (PlayerAttrConfig.IsExploreAttrib(key))
            {
                self.ExploreBalance(true);
            }
        }

        /// <summary>
        /// Called after an attribute changes; same test and action as the pre-refresh hook.
        /// </summary>
        private static void RefreshSpecialAttr(this Role self, string key)
        {
            if (PlayerAttrConfig.IsExploreAttrib(key))
            {
                self.ExploreBalance(true);
            }
        }

        /// <summary>
        /// Runs once per level-up batch with the level before the gain. For each new level
        /// (beforeLevel+1 through the current level) it reads the EnginePistonConfig. It grants
        /// Piston of class 1052 and Diamond of class 1002 when they are positive, then tries a
        /// gift-pack push of type 3 for that level. Example: going from 4 to 6 processes levels 5
        /// and 6.
        /// </summary>
        public static void AfterLevelUp(this Player self, int beforeLevel)
        {
            var level = self.Level;

#region 升级给予的奖励
            // Slot unlocks are refreshed for the whole range before any per-level rewards are
            // given.
            self.RefreshSlotUnlock(beforeLevel, level);

            for (int i = beforeLevel; i < level; i++)
            {
                var config = EnginePistonConfigCategory.Instance.Get(i + 1);
                if (config != null)
                {
                    if (config.Piston > 0)
                        self.GiveBonus(1052, config.Piston, "堡垒升级", 1);

                    if (config.Diamond > 0)
                        self.GiveBonus(1002, config.Diamond, "堡垒升级", 1);
                }

                // The gift-pack push runs for every gained level, even when no piston config
                // exists for it.
                GiftPackComponentSystem.TryPush(SingleComponent<GiftPackComponent>.Instance, self.Role, 3, i + 1);
            }
#endregion

            // These follow-up steps run once for the whole batch rather than once per level, using
            // beforeLevel to work out what changed.
            self.Lodes.TryUnlockLode();
            self.Role.RefreshChainGift(beforeLevel);
            self.Role.RefreshHeroBoost(beforeLevel);

            self.AddExtraMessage(30, self.Castle.IID);
            LogUtil.CastleLevelUp(self, beforeLevel, level);
            self.CheckMails(UnlockType.Level);
        }

        /// <summary>
        /// Experience is credited through the Role; InternalAddExp below is the part that moves
        /// castle experience and level.
        /// </summary>
        public static void AddExp(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddExp(value, logFrom, magicType);
        }

        /// <summary>
        /// Non-positive values are ignored entirely, including the extra message at the end. A
        /// single call can cross several levels.
        /// </summary>
        public static void InternalAddExp(this Player self, long value)
        {
            if (value > 0)
            {
                self.Castle.Exp += value;

                var oldLevel = self.Castle.Level;
                // Example: Exp 80 with NextExp 100, adding 250 gives 330. That is one level (230
                // left); if the next cost is 150, another level (80 left); then the loop stops.
                // RefreshNextExp must leave NextExp positive or the loop never ends.
                while (self.Castle.Exp >= self.NextExp)
                {
                    self.Castle.Level++;
                    // Subtracting before RefreshNextExp matters, because NextExp still holds the
                    // cost of the level just passed.
                    self.Castle.Exp -= self.NextExp;

                    self.RefreshNextExp(self.Castle.Level);
                }

                // The level-up side effects run only when at least one level was gained, and
                // AfterLevelUp receives the pre-gain level so it can cover every level in between.
                if (self.Castle.Level > oldLevel)
                {
                    self.Figure.Level = self.Castle.Level;
                    self.Role.UpdateTaskAppendBonus((int)EContinueType.Level, self.Castle.Level);
                    self.AfterLevelUp(oldLevel);
                    // Records the number of unlocked unit slots for the new level as a global
                    // attribute value.
                    self.SetGlobalAttrRecord(GlobalAttrRequire.UnclokSite, UnitSlotConfigCategory.Instance.GetUnlockCount(self.Castle.Level, self));
                }

                // Message 31 is queued on every positive gain, whether or not the level changed.
                self.AddExtraMessage(31, self.Castle.IID);
            }
        }

        /// <summary>
        /// The currency helpers here and below only forward to the Role with the same arguments.
        /// </summary>
        public static void UseGold(this Player self, int value, string logFrom)
        {
            self.Role.UseGold(value, logFrom);
        }

        public static void AddGold(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddGold(value, logFrom, magicType);
        }

        public static void UseUnitExp(this Player self, int value, string logFrom)
        {
            self.Role.UseUnitExp(value, logFrom);
        }

        public static void AddUnitExp(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddUnitExp(value, logFrom, magicType);
        }

        public static void UseDiamond(this Player self, int value, string logFrom)
        {
            self.Role.UseDiamond(value, logFrom);
        }

        public static void AddDiamond(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddDiamond(value, logFrom, magicType);
        }

        public static void SetUnlock(this Player player, int id, bool flag = true)
        {
           player.Role.SetUnlock(id, flag);
        }

        public static void SetAllUnlock(this Player player)
        {
            player.Role.SetAllUnlock();
        }

        /// <summary>
        /// The unit count reported by Role.UseBox is discarded here.
        /// </summary>
        public static void UseBox(this Player self, int id, int amount, string logFrom, int magicType = 0)
        {
            self.Role.UseBox(id, amount, logFrom, out _, magicType);
        }

        /// <summary>
        /// All GiveBonus overloads forward unchanged to the matching Role overload.
        /// </summary>
        public static void GiveBonus(this Player self, int classId, int amount, string logFrom, int magicType = 0, long seed = 0)
        {
            self.Role.GiveBonus(classId, amount, logFrom, magicType, seed);
        }

        public static void GiveBonus(this Player self, ItemType type, int amount, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(type, amount, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, ItemType type, int classId, int amount, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(type, classId, amount, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, IList<BonusInfo> bonusInfos, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(bonusInfos, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, RewardInfo reward, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(reward, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, RewardInfos rewardInfos, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(rewardInfos, logFrom, magicType);
        }

        /// <summary>
        /// Item and equipment costs are delegated to the Role; addThemeProg is passed through as
        /// given.
        /// </summary>
        public static void CostItem(this Player self, int classId, int amount, string logFrom, bool addThemeProg = true)
        {
            self.Role.CostItem(classId, amount, logFrom, addThemeProg);
        }

        public static void CostEquip(this Player self, string index, int amount, string logFrom)
        {
            self.Role.CostEquip(index, amount, logFrom);
        }

        /// <summary>
        /// Looks for the iid in bag equipment, then hero equipment, then plain items, and sets Lock
        /// on the first match. It returns false only if the iid is in none of them.
        /// </summary>
        public static bool LockItem(this Player self, long iid, bool isLock)
        {
            var equip = self.GetBagEquip(iid);
            if (equip != null)
            {
                equip.Lock = isLock;
                return true;
            }

            var heroEquip = self.GetHeroEquip(iid);
            if (heroEquip != null)
            {
                heroEquip.Lock = isLock;
                return true;
            }

            var itemEns = self.GetItem(iid);
            if (itemEns != null)
            {
                itemEns.Lock = isLock;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null on success or an error DData. A count of zero or below is treated as 1.
        /// </summary>
        public static DData UseItem(this Player player, int id, int count)
        {
            if (count <= 0)
                count = 1;

            var itemConfig = ItemConfigCategory.Instance.Get(id);
            if (itemConfig == null)
                return ResponseUtil.CommonError("Data_Error");

            // The five listed box types are refused through this path. SpecialRandom boxes return
            // straight from their own handler, bypassing the ownership check and the CostItem
            // deduction below.
            if (itemConfig.ItemType.Is(ItemType.Box))
            {
                var boxConfig = BoxConfigCategory.Instance.GetConfig(id);
                switch (boxConfig.BoxType)
                {
                    case BoxType.Hero:
                    case BoxType.Coin:
                    case BoxType.UnitExp:
                    case BoxType.Exp:
                    case BoxType.Dust:
                        return ResponseUtil.CommonError("Data_Error");

                    case BoxType.SpecialRandom:
                        return player.UseSpecialRandomBox(boxConfig, count, "打开宝箱");
                }
            }

            // This compares holdings against the requested count only. Handlers may require more
            // (chips) or deduct a different amount through their out count.
            var has = player.GetItemNum(itemConfig.Id);
            if (has < count)
                return ResponseUtil.CommonError("NotEnough_Item");

            bool canUse = false;
            DData data = null;

            switch (itemConfig.ItemType)
            {
                case ItemType.SoulStone:
                    // The out parameter overwrites count with the amount to deduct, e.g. draws
                    // times stones per draw for soul stones.
                    data = UseSoulStone(player, itemConfig, count, out canUse, out count);
                    break;

                case ItemType.UnitChip:
                    data = UseChip(player, itemConfig, count, out canUse, out count);
                    break;

                case ItemType.Shape:
                    data = UseShape(player, itemConfig, count, out canUse, out count);
                    break;

                default:
                    {
                        // Only items flagged IsUse can be consumed here. Unknown_Box items roll
                        // random items and keep count unchanged. Other items open as boxes under
                        // the use limit, and count is capped to what UseBox reports. If that cap
                        // is 0 and used bag space is 500 or more, the result is Bag_Full. A 0 with
                        // less space used returns success with nothing deducted.
                        if (itemConfig.IsUse)
                        {
                            canUse = true;
                            int getCount = 0;
                            if (ItemType.Unknown_Box.Is(itemConfig.ItemType))
                            {
                                player.Role.AddRandomItem(id, count, "道具使用");
                            }
                            else
                            {
                                getCount = player.Role.UseBox(id, count, "打开宝箱", out var realCount, needUseLimit: true);
                                if (getCount < count)
                                {
                                    count = getCount;
                                }
                                if (count == 0)
                                {
                                    var used = player.Role.GetUsedSpace();
                                    if (used >= 500)
                                    {
                                        data = ResponseUtil.CommonError("Bag_Full");
                                    }
                                }
                            }
                        }
                    }
                    break;
            }

            // Order matters: a handler error wins over canUse, so handlers that set canUse early
            // but then fail deduct nothing.
            if (data != null)
                return data;

            if (!canUse)
                return ResponseUtil.CommonError("Item_Disable");

            // Deduction happens only after the handler succeeded and only for a positive count.
            if (count > 0)
            {
                CostItem(player, id, count, "道具使用");
            }
            return null;
        }

        /// <summary>
        /// Converts count stones into draws, at SoulStoneCount[quality] stones per draw. Example: 5
        /// per draw and count 15 gives 3 draws and realCount 15. A count of 12 fails with
        /// Data_Error because it is not a multiple.
        /// </summary>
        private static DData UseSoulStone(this Player player, ItemConfig itemConfig, int count, out bool canUse, out int realCount)
        {
            canUse = true;
            realCount = 0;

            // 灵魂石对应的兑换池等级
            var quality = itemConfig.Quality;
            // Units are granted at most at Red quality, but the pools below are looked up with the
            // uncapped quality.
            var soulStoneQuality = SingleComponent<CollectionUtil>.Instance.IsQualityGreater(quality, (int)Quality.Red) ? (int)Quality.Red : quality;

            // 一个灵魂石兑换为N个英雄
            if (quality < 0 || quality >= CommonConfig.SoulStoneCount.Length)
            {
                Log.Error($"道具{itemConfig.Id}品质{quality}未配置{nameof(CommonConfig.SoulStoneCount)}，无法使用灵魂石");
                return ResponseUtil.CommonError("Data_Error");
            }
            var type = CommonConfig.SoulStoneCount[quality];
            if (type <= 0)
            {
                Log.Error($"道具{itemConfig.Id}品质{quality}的{nameof(CommonConfig.SoulStoneCount)}为0，无法使用灵魂石");
                return ResponseUtil.CommonError("Data_Error");
            }

            // 每次兑换至少需要N个灵魂石
            if (count % type != 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // 计算兑换次数
            var drawCount = count / type;
            // A count of 0 passes the modulo test and is caught here.
            if (drawCount <= 0)
            {
                return ResponseUtil.CommonError("Server_Error");
            }
            realCount = drawCount * type;

            // The hero-bag limit is checked once before drawing, not before each draw.
            if (player.UnitContainer.GetHerosCount() >= player.GetHeroBagLimit())
                return ResponseUtil.CommonError("Unit_HeroBagFull");

            var isShadowSoulStone = itemConfig.Id == 1810;
            List<List<int>> generalSoulStonePool = new List<List<int>>();
            List<int> generalWeights = new List<int>();
            List<int> curPool = null;

            // Weights are out of 10000. Each special pool with a positive prop and a non-empty
            // pool claims its share, and the remainder goes to the general pool for this quality.
            // Example: BlueProp 1000 and SSProp 500 give weights [1000, 500, 8500]. If the props
            // reach 10000, no general pool is added.
            int generalPropCount = 10000;
            int curPropCount;
            int soulDimmingPropIndex = -1;

            // BlueProp抽蓝英雄的权重
            curPropCount = itemConfig.Other.QueryInt("BlueProp", 0);
            if (curPropCount > 0)
            {
                curPool = player.GetSoulStonePool(2, itemConfig.ChildType);
                if (curPool != null && curPool.Count > 0)
                {
                    generalPropCount -= curPropCount;
                    generalWeights.Add(curPropCount);
                    generalSoulStonePool.Add(curPool);
                }
            }

            // SSProp/SSSProp抽特殊英雄的权重
            curPropCount = itemConfig.Other.QueryInt("SSProp", 0);
            if (curPropCount > 0)
            {
                curPool = player.GetSoulStonePool(3, itemConfig.ChildType, ExDrawType.SS);
                if (curPool != null && curPool.Count > 0)
                {
                    generalPropCount -= curPropCount;
                    generalWeights.Add(curPropCount);
                    generalSoulStonePool.Add(curPool);
                }
            }

            curPropCount = itemConfig.Other.QueryInt("SSSProp", 0);
            if (curPropCount > 0)
            {
                curPool = player.GetSoulStonePool(3, itemConfig.ChildType, ExDrawType.SSS);
                if (curPool != null && curPool.Count > 0)
                {
                    generalPropCount -= curPropCount;
                    generalWeights.Add(curPropCount);
                    generalSoulStonePool.Add(curPool);
                }
            }

            // DimmingProp的权重
            curPropCount = itemConfig.Other.QueryInt("DimmingProp", 0);
            if (curPropCount > 0)
            {
                curPool = player.GetSoulStonePool(3, itemConfig.ChildType, ExDrawType.Dimming);
                if (curPool != null && curPool.Count > 0)
                {
                    // Records where the Dimming weight landed, since earlier pools may have been
                    // skipped and the position is not fixed.
                    soulDimmingPropIndex = generalWeights.Count;
                    generalPropCount -= curPropCount;
                    generalWeights.Add(curPropCount);
                    generalSoulStonePool.Add(curPool);
                }
            }

            // 通用英雄
            if (generalPropCount > 0)
            {
                curPool = player.GetSoulStonePool(quality, itemConfig.ChildType);
                if (curPool != null && curPool.Count > 0)
                {
                    generalWeights.Add(generalPropCount);
                    generalSoulStonePool.Add(curPool);
                }
            }

            // Fails before any reward if every pool came back empty.
            if (generalWeights.Count == 0)
                return ResponseUtil.CommonError("ItemUse_NotHero");

            // 给予奖励
            if (isShadowSoulStone)
            {
                // First shadow-stone use after the pass-level threshold from SoulStoneFirstLv
                // spends one draw on a uniform pick from SoulStoneFirstLvPool. It records that
                // this happened and adds one to the shadow draw count. With a single draw, the
                // loop below then runs zero times.
                if (player.TotalPassLevel >= SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(CommonConfig.SoulStoneFirstLv[0], CommonConfig.SoulStoneFirstLv[1], false))
                {
                    if (player.GetRecord((int)EAccumulatedType.SoulStoneFirst_Shadow) <= 0)
                    {
                        drawCount -= 1;
                        var firstPool = CommonConfig.SoulStoneFirstLvPool;
                        var unit = firstPool[RandomX.I.Next(firstPool.Length)];
                        player.AddUnit(unit, "道具使用", 0, soulStoneQuality, 0);
                        player.AddRecord((int)EAccumulatedType.SoulStoneFirst_Shadow);
                        player.AddRecord((int)EAccumulatedType.SoulStone_Shadow);
                    }
                }
            }
            else if (itemConfig.Id == 1790)
            {
                // Item 1790 gets a similar first-use guarantee, picked from the quality's SS pool
                // with child type 0. It has no level requirement.
                if (player.GetRecord((int)EAccumulatedType.SpecialSoulStoneFirst) <= 0)
                {
                    drawCount -= 1;
                    var unit = player.GetFirstSpecialSoulStoneUnit(quality);
                    player.AddUnit(unit, "道具使用", 0, soulStoneQuality, 0);
                    player.AddRecord((int)EAccumulatedType.SpecialSoulStoneFirst);
                }
            }

            // The draw weights are fetched once and shared by every draw in this call.
            var drawWeightsDic = DrawUnitPropConfigCategory.Instance.GetDrawWeights(DrawUnitPropConfigCategory.Instance.MaxDrawCount, 3, DrawType.None);

            for (int i = 0; i < drawCount; i++)
            {
                // For shadow stones the Dimming pool is enabled only when earlier shadow draws
                // plus the current loop index exceed 10 and SoulCount exceeds 10; otherwise its
                // weight is forced to 0. SoulCount counts draws since the last Demigod or Darkin
                // unit, so a long streak without one is needed.
                if (isShadowSoulStone && soulDimmingPropIndex >= 0 && generalWeights.Count > soulDimmingPropIndex)
                {
                    if (player.GetRecord((int)EAccumulatedType.SoulStone_Shadow) + i > 10 && player.Profile.SoulCount > 10)
                    {
                        generalWeights[soulDimmingPropIndex] = itemConfig.Other.QueryInt("DimmingProp", 0);
                    }
                    else
                    {
                        generalWeights[soulDimmingPropIndex] = 0;
                    }
                }
                // Select returns an index into the weights, and the pool list was appended in
                // lockstep with it, so the same index picks the pool.
                var rndIdx = RandomX.I.Select(generalWeights);
                var pool = generalSoulStonePool[rndIdx];

                // 抽卡
                var rndUnit = SingleComponent<DrawHelper>.Instance.Select(player, pool, null, drawWeightsDic, ExDrawType.All);

                player.AddUnit(rndUnit, "道具使用", 0, soulStoneQuality, 0);

                // 処理号角
                if (itemConfig.Id == 1810 || itemConfig.Id == 1790)
                {
                    // Horn handling applies only to items 1810 and 1790.
                    player.HornSoulStone(rndUnit);
                }

                // 记录抽取
                if (isShadowSoulStone)
                {
                    var race = UnitConfigCategory.Instance.GetUnitRace(rndUnit);
                    if (race == UnitRace.Demigod || race == UnitRace.Darkin)
                    {
                        player.Profile.SoulCount = 0;
                    }
                    else
                    {
                        player.Profile.SoulCount++;
                    }
                }
            }

            // Adds the loop's draw count; together with the first-draw increment the record grows
            // by the original number of draws. Example: 3 draws gives +1 first, then +2 here.
            if (isShadowSoulStone)
                player.AddRecord((int)EAccumulatedType.SoulStone_Shadow, drawCount);

            return null;
        }

        /// <summary>
        /// Uniform pick from the general pool of the given quality with child type 0.
        /// </summary>
        private static int GetFirstSoulStoneUnit(this Player player, int quality)
        {
            var pool = player.GetSoulStonePool(quality, 0);
            return pool[RandomX.I.Next(pool.Count)];
        }

        /// <summary>
        /// Uniform pick from the SS pool of the given quality with child type 0.
        /// </summary>
        private static int GetFirstSpecialSoulStoneUnit(this Player player, int quality)
        {
            var pool = player.GetSoulStonePool(quality, 0, ExDrawType.SS);
            return pool[RandomX.I.Next(pool.Count)];
        }

        /// <summary>
        /// Pool contents depend on whether slot 201 is unlocked, which is passed on with the player
        /// to the static overload.
        /// </summary>
        private static List<int> GetSoulStonePool(this Player player, int quality, int childType, ExDrawType exDrawType = ExDrawType.None)
        {
            var unLockGod = player.IsSlotUnlock(201);
            return GetSoulStonePool(unLockGod, quality, childType, exDrawType, player);
        }

        /// <summary>
        /// canUse stays false for chip types other than Hero and Rune, which makes UseItem answer
        /// Item_Disable. For these, count is the number of results wanted, not pieces.
        /// </summary>
        private static DData UseChip(this Player player, ItemConfig itemConfig, int count, out bool canUse, out int realCount)
        {
            canUse = false;
            realCount = count;

            switch ((ChipType)itemConfig.ChildType)
            {
                case ChipType.Hero:
                    {
                        // 合成
                        if (itemConfig.Compound <= 0)
                        {
                            Log.Error($"碎片{itemConfig.Id}未配置合成产物，无法合成");
                            return ResponseUtil.CommonError("Data_Error");
                        }
                        // 合成所需数量
                        if (itemConfig.Quality < 0 || itemConfig.Quality >= CommonConfig.Card2Piece.Length)
                        {
                            Log.Error($"碎片{itemConfig.Id}品质{itemConfig.Quality}未配置{nameof(CommonConfig.Card2Piece)}，无法合成");
                            return ResponseUtil.CommonError("Data_Error");
                        }
                        // The quality is bounds-checked against Card2Piece before the piece count
                        // is read.
                        var num = SingleComponent<ItemHelper>.Instance.GetUnitPieceNum(itemConfig.Quality);
                        if (num <= 0)
                        {
                            Log.Error($"碎片{itemConfig.Id}品质{itemConfig.Quality}的{nameof(CommonConfig.Card2Piece)}为0，无法合成");
                            return ResponseUtil.CommonError("Data_Error");
                        }

                        // Computed in long so large counts cannot overflow. Example: 30 pieces per
                        // hero and count 2 need 60 pieces, add two units and report 60 to deduct.
                        var need = (long)num * count;
                        if (need > int.MaxValue || player.GetItemNum(itemConfig.Id) < need)
                        {
                            return ResponseUtil.CommonError("NotEnough_Item");
                        }

                        canUse = true;
                        realCount = (int)need;
                        for (int i = 0; i < count; i++)
                            player.AddUnit(itemConfig.Compound, "使用英雄碎片");
                    }
                    break;

                case ChipType.Rune:
                    {
                        // Each rune costs 100 pieces. Example: count 3 needs 300 and yields three
                        // random gold-quality throne items.
                        var need = 100L * count;
                        if (need > int.MaxValue || player.GetItemNum(itemConfig.Id) < need)
                        {
                            return ResponseUtil.CommonError("NotEnough_Item");
                        }

                        canUse = true;
                        realCount = (int)need;

                        for (int i = 0; i < count; i++)
                        {
                            var options = ItemConfigCategory.Instance.GetItemsByQualityType(ItemType.ThroneItem, Quality.Gold);
                            var itemId = options[RandomX.I.Next(options.Count)];
                            player.GiveBonus(itemId, 1, "道具使用");
                        }
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Needs the BookIndex unlock, adds the shape once and reports 1 to deduct, whatever count
        /// was asked for.
        /// </summary>
        private static DData UseShape(this Player player, ItemConfig itemConfig, int count, out bool canUse, out int realCount)
        {
            canUse = false;
            realCount = 0;

            // 解锁面容
            if (!player.IsUnlock((int)UnlockType.BookIndex))
            {
                return ResponseUtil.CommonError("ItemUse_BookLevel");
            }

            player.ShapeContainer.AddItemShape(itemConfig.Id);

            canUse = true;
            realCount = 1;
            return null;
        }

        /// <summary>
        /// Places a unit IID into a slot, with 0 marking an empty slot. A missing list is created
        /// with the throne quality's maximum slot count, all set to 0. A slot past the end pads
        /// with zeros up to it. Example: 3 entries and slot 5 give [a, b, c, 0, 0, unit].
        /// </summary>
        public static void TakeOnThrone(this Player self, int throne, int slot, long unit)
        {
            var throneEns = self.Thrones.Get(throne);
            var units = throneEns.Units;
            if (units == null)
            {
                units = new List<long>();

                var quality = (int)ItemConfigCategory.Instance.GetItemQuality(throne);
                for (int i = 0, len = ThroneStarConfigCategory.Instance.GetMaxSlot(quality); i < len; i++)
                {
                    units.Add(0);
                }
            }

            if (units.Count <= slot)
            {
                for (int i = units.Count, count = slot + 1; i < count; i++)
                {
                    units.Add(i == slot ? unit : 0);
                }
            }
            else
            {
                units[slot] = unit;
            }

            // Assigning the list back matters when it was newly created, since the throne
            // otherwise keeps its old null.
            throneEns.Units = units;
        }

        /// <summary>
        /// Removes the unit from every throne; the per-throne result strings are ignored.
        /// </summary>
        public static void TakeOffThrone(this Player self, long unitIID, bool showBonus = false)
        {
            foreach (ThroneEns throneEns in self.Thrones.Values)
            {
                self.TakeOffThrone(throneEns.ClassId, unitIID, showBonus);
            }
        }

        /// <summary>
        /// Returns Throne_NotEquip when the throne has no list or does not hold the unit, and null
        /// on success. Only the first slot holding the unit is cleared.
        /// </summary>
        public static string TakeOffThrone(this Player self, int throne, long unitIId, bool showBonus = false)
        {
            var throneEns = self.Thrones.Get(throne);
            var units = throneEns.Units;
            if (units == null || !units.Contains(unitIId))
            {
                return "Throne_NotEquip";
            }

            var slot = units.IndexOf(unitIId);
            units[slot] = 0;
            throneEns.Units = units;

            // With showBonus, one of the throne item is added to the role's Rewards.
            if (showBonus)
                self.Role.Rewards.Add(throne, 1);

            return null;
        }

        /// <summary>
        /// Each fixed box type builds its reward info first and grants it only when at least one
        /// reward was produced.
        /// </summary>
        public static void UseCoinBox(this Player player, int count, bool isShop)
        {
            var info = player.GetCoinBox(count, isShop);
            if (info.Rewards.Count > 0)
            {
                player.GiveBonus(info, "打开宝箱");
            }
        }

        public static void UseUnitExpBox(this Player player, int count)
        {
            var info = player.GetUnitExpBox(count);
            if (info.Rewards.Count > 0)
            {
                player.GiveBonus(info, "打开宝箱");
            }
        }

        public static void UseExpBox(this Player player, int count)
        {
            var info = player.GetExpBox(count);
            if (info.Rewards.Count > 0)
            {
                player.GiveBonus(info, "打开宝箱");
            }
        }

        public static void UseDustBox(this Player player, int count)
        {
            var info = player.GetDustBox(count);
            if (info.Rewards.Count > 0)
            {
                player.GiveBonus(info, "打开宝箱");
            }
        }

        /// <summary>
        /// Maps the key to a tutorial index and marks it only if it is not already finished.
        /// </summary>
        public static void SetTutorials(this Player self, string key)
        {
            int index = TutorialMgr.Instance.GetTypeKey(key);
            if (!self.Profile.GetTutorialFinish(index))
            {
                self.Profile.SetTutorials(index);
            }
        }
    }
}
