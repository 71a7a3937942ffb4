/*
 * Static equipment helpers built on the item and equip config tables. Quality and star are derived
 * from an item's encoded Quality value; attribute dictionaries are filled by clearing them, adding
 * base stats, then level and refine stats, and finally scaling non-percent stats by a star and
 * awake multiplier. The Check methods validate an operation against the player's gold and items
 * and return an error key, or null when it may proceed; the awake and strengthen checks also
 * simulate the levels gained. GetEquipDecompose turns recorded progress back into rewards, using
 * s_Mats to convert strengthening exp into materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public static class EquipHelper
    {
        /// <summary>
        /// Strengthening material ids, walked from last to first by GetEquipDecompose, so the last
        /// entry is used first and the first entry takes any leftover exp.
        /// </summary>
        public static int[] s_Mats = {1302,1303,1304,1305};

        // 武器属性分隔符
        public const string AttrSymbol = ":";

        public const string AttrGroupSymbol = "+";

        /// <summary>
        /// 是否可以合成检测
        /// </summary>
        public static bool CheckEquipCompose(EquipEns equip)
        {
            // Composing uses three copies per operation, so the stack needs at least 3 and a
            // quality from Green up to but not including Red3.
            return CheckComposeMatQuality(equip.GetQuality()) && equip.Amount >= 3;
        }
        
        /// <summary>
        /// 获取是否可以合成
        /// </summary>
        public static bool CheckComposeQuality(int quality)
        {
            // Upper bound is Red4 here, against Red3 for compose materials in
            // CheckComposeMatQuality.
            return quality.IsQualityGreaterOrEqual(Quality.Green) && quality.IsQualitySmaller(Quality.Red4);
        }

        /// <summary>
        /// 获取是否材料可以合成
        /// </summary>
        public static bool CheckComposeMatQuality(int quality)
        {
            return quality.IsQualityGreaterOrEqual(Quality.Green) && quality.IsQualitySmaller(Quality.Red3);
        }
        
        /// <summary>
        /// 获取装备品质
        /// </summary>
        public static int GetQuality(int id)
        {
            var cfg = ItemConfigCategory.Instance.Get(id);
            // Quality values above 10 pack quality and a star step together: 52 gives quality 5
            // here and star 3 in GetStar; values up to 10 are returned as they are.
            if (cfg.Quality <= 10)
            {
                return cfg.Quality;
            }
            return cfg.Quality / 10;
        }
        
        /// <summary>
        /// 获取装备星级
        /// </summary>
        public static int GetStar(int id, int star = 0)
        {
            var cfg = ItemConfigCategory.Instance.Get(id);
            // From Gold quality upward the star is kept per item, so the caller's star is returned
            // unchanged; lower qualities take the star from the encoded Quality, or 1 when it is
            // not encoded.
            if (cfg.Quality.IsQualityGreaterOrEqual(Quality.Gold))
            {
                return star;
            }
            if (cfg.Quality > 10)
            {
                return cfg.Quality % 10 + 1;
            }
            return 1;
        }

        /// <summary>
        /// 获取装备等级属性
        /// </summary>
        public static Dictionary<string, Fix64> GetEquipLevelEquip(int classId, int level, int sLevel)
        {
            var dict = new Dictionary<string, Fix64>();
            BuildEquipLevelAttrs(classId, level, sLevel, dict);
            return dict;
        }

        /// <summary>
        /// Only the level and refine steps of BuildEquipAttrs, without base, star or awake stats;
        /// attrs is cleared first.
        /// </summary>
        public static void BuildEquipLevelAttrs(int classId, int level, int sLevel, Dictionary<string, Fix64> attrs)
        {
            attrs.Clear();

            var equipType = ItemConfigCategory.Instance.GetEquipType(classId);
            if (level > 0)
            {
                EquipLevelConfigCategory.Instance.AppendEquipLevelAttr(equipType, level, attrs);
            }

            if (sLevel > 0)
            {
                var sCfg = EquipRefineConfigCategory.Instance.GetConfig(equipType, sLevel);
                MultiAttrConfigHelper.AppendAttrs(sCfg, attrs);
            }
        }
        
        /// <summary>
        /// 获取装备属性
        /// </summary>
        public static Dictionary<string, Fix64> GetEquipAttrs(EquipEns equip)
        {
            Dictionary<string, Fix64> attrs = new Dictionary<string, Fix64>();
            BuildEquipAttrs(equip, attrs);
            return attrs;
        }

        /// <summary>
        /// 构建装备属性
        /// </summary>
        public static void BuildEquipAttrs(EquipEns equip, Dictionary<string, Fix64> attrs)
        {
            // Reads class, level, star, awake and refine level from the equipment record.
            BuildEquipAttrs(equip.ClassId, attrs, equip.Level, equip.Star, equip.Awake, equip.SLevel);
        }

        /// <summary>
        /// 构建装备属性
        /// </summary>
        public static void BuildEquipAttrs(this EquipEns equip, Dictionary<string, Fix64> attrs,
            List<string> attrKeys)
        {
            // Extension form that also fills attrKeys with the scaled keys.
            BuildEquipAttrs(equip.ClassId, attrs, attrKeys, equip.Level, equip.Star, equip.Awake, equip.SLevel);
        }

        /// <summary>
        /// 获取装备属性
        /// </summary>
        public static Dictionary<string, Fix64> GetEquipAttrs(int classId, int level = 0,
            int star = 0, int awake = 0, int sLevel = 0)
        {
            var dict = new Dictionary<string, Fix64>();
            BuildEquipAttrs(classId, dict, level, star, awake, sLevel);
            return dict;
        }

        /// <summary>
        /// 构建装备属性
        /// </summary>
        public static void BuildEquipAttrs(int classId, Dictionary<string, Fix64> attrs,
            int level = 0, int star = 0, int awake = 0, int sLevel = 0)
        {
            // Passes no key list, so the scaling step uses a temporary one.
            BuildEquipAttrs(classId, attrs, null, level, star, awake, sLevel);
        }

        /// <summary>
        /// 构建装备属性
        /// </summary>
        public static void BuildEquipAttrs(int classId, Dictionary<string, Fix64> attrs,
            List<string> attrKeys, int level = 0, int star = 0, int awake = 0, int sLevel = 0)
        {
            // 清空数据
            attrs.Clear();
            // Both outputs are reset so reused containers do not accumulate across calls.
            attrKeys?.Clear();
            // 基础属性
            var cfg = ItemConfigCategory.Instance.Get(classId);
            var equipType = ItemConfigCategory.Instance.GetEquipType(classId);
            // Base stats go in through Dictionary.Add, which is why attrs must be empty at this
            // point.
            AppendEquipBaseAttrs(classId, attrs);
            // 等级属性
            if (level > 0)
            {
                EquipLevelConfigCategory.Instance.AppendEquipLevelAttr(equipType, level, attrs);
            }

            // 精炼属性
            if (sLevel > 0)
            {
                var sCfg = EquipRefineConfigCategory.Instance.GetConfig(equipType, sLevel);
                MultiAttrConfigHelper.AppendAttrs(sCfg, attrs);
            }
            
            // 属性加成系数
            Fix64 per = 1;
            // 星级属性
            if (star > 0 || cfg.Quality == 5)
            {
                // Star config is applied even at star 0 when the item's Quality is exactly 5; it
                // adds its own attributes and raises the multiplier by BaseAttr / 100.
                var sCfg = EquipStarConfigCategory.Instance.GetConfig(equipType, star);
                per += sCfg.BaseAttr / 100;
                MultiAttrConfigHelper.AppendAttrs(sCfg, attrs);
            }
            // 觉醒属性
            if (awake > 0)
            {
                var aCfg = EquipAwakeConfigCategory.Instance.Get(awake);
                // Awake adds no attributes of its own, only its BaseAttr / 100 to the multiplier.
                per += aCfg.BaseAttr / 100;
            }

            // With per still 1 the scaling loop is skipped, and attrKeys stays empty.
            if (per == Fix64.one) //没有加成可以不执行加成
            {
                return;
            }

            // Keys are copied into a list first so values can change while iterating; when the
            // caller passes attrKeys, it ends up holding every key of attrs.
            var newAttrKeys = attrKeys ?? new List<string>(attrs.Count);
            newAttrKeys.AddRange(attrs.Keys);
            foreach (var key in newAttrKeys)
            {
                // Percent attributes are left as they are; every other value is passed to
                // PlusValue with per, the combined star and awake factor.
                if (!AttrConfigCategory.Instance.GetIsPercent(key))
                {
                    attrs.PlusValue(key, per);
                }
            }
        }
                
        /// <summary>
        /// 获取装备基础属性
        /// </summary>
        public static Dictionary<string, Fix64> GetEquipBaseAttrs(EquipEns equip)
        {
            return GetEquipBaseAttrs(equip.ClassId);
        }
        
        /// <summary>
        /// 获取装备基础属性
        /// </summary>
        public static Dictionary<string, Fix64> GetEquipBaseAttrs(int classId)
        {
            var attrs = new Dictionary<string, Fix64>();
            AppendEquipBaseAttrs(classId, attrs);
            return attrs;
        }
        
        /// <summary>
        /// 追加装备基础属性
        /// </summary>
        private static void AppendEquipBaseAttrs(int classId, Dictionary<string, Fix64> attrs)
        {
            // Only positive base stats become entries, under Hp, Atk and Defend; Add throws on a
            // key already present.
            var cfg = EquipBaseAttrConfigCategory.Instance.Get(classId);
            // 增加基础属性
            if (cfg.Hp > 0)
            {
                attrs.Add("Hp", cfg.Hp);
            }

            if (cfg.Atk > 0)
            {
                attrs.Add("Atk", cfg.Atk);
            }

            if (cfg.Defend > 0)
            {
                attrs.Add("Defend", cfg.Defend);
            }
        }

        /// <summary>
        /// 装备合成检测
        /// </summary>
        public static string  CheckEquipCompose(Player player, int item, int amount)
        {
            // 判断配置
            var cfg = EquipComposeConfigCategory.Instance.Get(item);
            if (cfg == null)
            {
                return "Data_Error";
            }

            // 判断金币
            int gold = cfg.Gold * amount;
            // amount is the number of compose operations, so amount 2 needs twice cfg.Gold.
            if (!player.CheckGold(gold))
            {
                return "NotEnough_Gold";
            }

            // 判断装备数量
            int needCount = 3 * amount;
            // Three copies of cfg.Item per compose: amount 2 needs 6, and a player without the
            // item counts as 0.
            var newEquip = player.GetEquip(cfg.Item);
            if ((newEquip?.Amount ?? 0) < needCount)
            {
                return "NotEnough_Material";
            }

            return null;
        }

        /// <summary>
        /// 能否精炼
        /// </summary>
        public static bool CheckEquipRefine(EquipEns equip)
        {
            // Refining is possible only below the top refine level and with the equipment exactly
            // at the level cap of its current refine config.
            if (equip.SLevel >= EquipRefineConfigCategory.Instance.MaxSLevel)
            {
                return false;
            }

            var type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            var rCfg = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel);
            if (equip.Level != rCfg.MaxLevel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 能否精炼
        /// </summary>
        public static string CheckEquipRefine(Player player, EquipEns equip)
        {
            if (equip.SLevel >= EquipRefineConfigCategory.Instance.MaxSLevel)
            {
                return "Equip_Refine_Max";
            }

            var type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            var rCfg = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel);
            if (equip.Level != rCfg.MaxLevel)
            {
                return "Equip_Refine_Max";
            }

            // Up to three cost slots are checked; an item id of 0 or less marks an unused slot.
            if (rCfg.Item1 > 0 && !player.CheckCost(rCfg.Item1, rCfg.ItemCount1))
            {
                return "NotEnough_Material";
            }

            if (rCfg.Item2 > 0 && !player.CheckCost(rCfg.Item2, rCfg.ItemCount2))
            {
                return "NotEnough_Material";
            }

            if (rCfg.Item3 > 0 && !player.CheckCost(rCfg.Item3, rCfg.ItemCount3))
            {
                return "NotEnough_Material";
            }

            return null;
        }

        /// <summary>
        /// 能否升星
        /// </summary>
        public static string CheckEquipStarUp(Player player, EquipEns equip)
        {
            if (equip.Star >= EquipStarConfigCategory.Instance.MaxStar)
            {
                return "Equip_Star_Max";
            }

            var type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // The next star's cost is read from the current star's config: pieces of this
            // equipment, from GetPieceId, in the amount Chip.
            var sCfg = EquipStarConfigCategory.Instance.GetConfig(type, equip.Star);
            int chip = ItemHelper.GetPieceId(equip.ClassId);
            if (!player.CheckCost(chip, sCfg.Chip))
            {
                return "NotEnough_Material";
            }

            return null;
        }

        /// <summary>
        /// Simulates awakening without changing state; returns an error key, or null plus the exp
        /// left over once the cap is reached, and 0 exp below the cap.
        /// </summary>
        public static (string Error, long Exp) CheckEquipAwake(Player player, Dictionary<int, long> mats,
            EquipEns equip)
        {
            var starLimitLevel = EquipStarConfigCategory.Instance.GetStarLimitLevel(
                ItemConfigCategory.Instance.GetEquipType(equip.ClassId), equip.Star);
            // The awake cap is the lower of the star's limit and the global MaxAwake.
            var maxAwake = Math.Min(starLimitLevel, EquipAwakeConfigCategory.Instance.MaxAwake);
            if (equip.Awake >= maxAwake)
            {
                return ("Equip_Awake_Max", 0);
            }

            long totalExp = 0;
            int curAwake = equip.Awake;
            if (equip.Awake > 0)
            {
                // After the first awakening, materials are fed as exp: each id must be owned in
                // the requested count, and its config Exp times the count is summed.
                foreach ((var id, long value) in mats)
                {
                    if (player.GetItemOrEquipNumByIID(id) < value)
                    {
                        return ("NotEnough_Material", 0);
                    }

                    var cfg = EquipExpConfigCategory.Instance.Get(id);
                    totalExp += cfg.Exp * value;
                }

                if (totalExp <= 0)
                {
                    return ("Equip_Awake_Empty", 0);
                }

                // Stored AwakeExp joins the new exp, and each pass pays the next awake level's
                // Exp. Example: AwakeExp 30 plus 100 from materials with next cost 80 gains one
                // level with 50 left; a next cost of 100 then stops the loop.
                totalExp += equip.AwakeExp;
                int next = EquipAwakeConfigCategory.Instance.Get(curAwake + 1).Exp;
                while (totalExp >= next)
                {
                    if (curAwake >= maxAwake)
                    {
                        break;
                    }

                    curAwake++;
                    totalExp -= next;
                    // The cap is checked after each step so the config above maxAwake is never
                    // read.
                    if (curAwake >= maxAwake)
                    {
                        break;
                    }

                    next = EquipAwakeConfigCategory.Instance.Get(curAwake + 1).Exp;
                }
            }
            else
            {
                // The first awakening is unlocked by owning copies rather than by exp: each
                // material id must be held at least NeedEquip times from level 1's config; no exp
                // is summed, so this path returns (null, 0).
                var curCfg = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1);
                foreach ((var id, long value) in mats)
                {
                    if (player.GetItemOrEquipNumByIID(id) < curCfg.NeedEquip)
                    {
                        return ("Equip_Awake_Empty", 0);
                    }
                }
            }

            return (null, curAwake >= maxAwake ? totalExp : 0);
        }

        /// <summary>
        /// Simulates strengthening: validates materials, exp and gold, then walks levels to report
        /// whether the refine cap is reached and the exp remaining.
        /// </summary>
        public static (string Error, bool IsLevelUp, long Exp) CheckEquipStrength(Player player,
            Dictionary<int, long> mats, EquipEns equip)
        {
            long gold = 0;
            long totalExp = 0;
            foreach ((var id, long value) in mats)
            {
                // Materials are counted with GetItemNum here, unlike the awake check, which uses
                // GetItemOrEquipNumByIID.
                if (player.GetItemNum(id) < value)
                {
                    return ("Item_NoExist", false, 0);
                }

                var cfg = EquipExpConfigCategory.Instance.Get(id);
                totalExp += cfg.Exp * value;
                gold += cfg.Gold * value;
            }

            // Checks run in order: missing material, nothing selected, already at max level, then
            // gold.
            if (totalExp <= 0)
            {
                return ("Item_NoSelect", false, 0);
            }

            if (equip.Level >= EquipLevelConfigCategory.Instance.MaxLevel)
            {
                return ("Equip_MaxLevel", false, 0);
            }

            // Convert.ToInt32 throws OverflowException when the summed gold exceeds the int range.
            if (!player.CheckGold(Convert.ToInt32(gold)))
            {
                return ("NotEnough_Gold", false, 0);
            }

            // The level walk is capped by the current refine level's MaxLevel, not by the global
            // max.
            var type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // 计算经验后是装备最大等级装备
            int reMax = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel).MaxLevel;
            totalExp += equip.Exp;

            // curLevel names the level whose cost nextExp holds, so the level reached is curLevel
            // - 1. Example: Level 5, Exp 10, materials 100, level 6 cost 50 and level 7 cost 70:
            // one step makes curLevel 7 with 60 left, and 60 < 70 stops.
            int curLevel = equip.Level + 1;
            int nextExp = EquipLevelConfigCategory.Instance.GetLevelExp(type, curLevel);
            while (totalExp >= nextExp)
            {
                if (curLevel > reMax)
                {
                    break;
                }

                curLevel++;
                totalExp -= nextExp;
                nextExp = EquipLevelConfigCategory.Instance.GetLevelExp(type, curLevel);
            }


            // IsLevelUp compares curLevel, one above the level reached, with reMax; the exp
            // returned is what remains after the last paid level.
            return (null, curLevel >= reMax, totalExp);
        }

        /// <summary>
        /// Builds the refund for breaking down equipment from its recorded progress; the equipment
        /// itself is not changed.
        /// </summary>
        public static RewardInfos GetEquipDecompose(EquipEns equip, EquipType equipType, bool hasEquipChip = true)
        {
            var reward = new RewardInfos();
            if (equip.Awake > 0 || equip.AwakeExp > 0)
            {
                // Awake refund: AwakeExp plus the Exp of awake levels 2 up to Awake, paid as item
                // 1306 by integer division by that item's exp, so any remainder is dropped. Level
                // 1 is left out of the sum because it was paid in copies, refunded below.
                int totalExp = equip.AwakeExp;
                int oneExp = EquipExpConfigCategory.Instance.Get(1306).Exp;

                for (int i = equip.Awake; i > 1; i--)
                {
                    totalExp += EquipAwakeConfigCategory.Instance.Get(i).Exp;
                }

                reward.Add(1306, totalExp / oneExp);

                if (equip.Awake > 0)
                {
                    var aCfg = EquipAwakeConfigCategory.Instance.Get(1);
                    // Level 1's NeedEquip is returned as each Red-quality equipment item of the
                    // same equipment type.
                    List<int> ids = ItemConfigCategory.Instance.GetItemsByQualityType(ItemType.装备, Quality.Red);
                    foreach (var id in ids)
                    {
                        if (equipType == ItemConfigCategory.Instance.GetEquipType(id))
                        {
                            reward.Add(id, aCfg.NeedEquip);
                        }
                    }
                }
            }

            if (equip.Star > 0)
            {
                // Star refund: the Chip costs of stars 0 through Star - 1, matching how
                // CheckEquipStarUp charges the current star's config.
                for (int i = 0; i < equip.Star; i++)
                {
                    var sCfg = EquipStarConfigCategory.Instance.GetConfig(equipType, i);
                    int chipId = ItemHelper.GetPieceId(equip.ClassId);
                    reward.Add(chipId, sCfg.Chip);
                }
            }

            if (equip.Level > 1 || equip.Exp > 0)
            {
                int totalExp = equip.Exp;
                // Level exp is the stored Exp plus the cost of every level from 2 up to Level.
                for (int i = equip.Level; i >= 2; i--)
                {
                    totalExp += EquipLevelConfigCategory.Instance.GetLevelExp(equipType, i);
                }

                int gold = 0;
                // Greedy conversion from the last material to the first, with gold adding each
                // material's Gold per unit. Example with made-up values: if the last material
                // gives 100 exp and 250 remain, 2 are returned and 50 passes on.
                for (int i = s_Mats.Length - 1; i >= 0; i--)
                {
                    if (totalExp <= 0) break;

                    //逆向选择装备材料
                    var cfg = EquipExpConfigCategory.Instance.Get(s_Mats[i]);
                    int count = totalExp / cfg.Exp;
                    gold += count * cfg.Gold;
                    reward.Add(s_Mats[i], count);
                    totalExp -= count * cfg.Exp;
                }

                // 剩余经验转换成最低等级的装备材料
                if (totalExp > 0)
                {
                    // Any remainder rounds up to one extra unit of the first material.
                    reward.Add(s_Mats[0], 1);
                    gold += EquipExpConfigCategory.Instance.Get(s_Mats[0]).Gold;
                }

                // The summed gold is paid out as item 1001.
                reward.Add(1001, (long) gold);
            }

            // 精炼消耗
            if (equip.SLevel > 0)
            {
                // Refine refund: the costs of configs 0 through SLevel - 1, the configs
                // CheckEquipRefine charges at each step.
                for (int i = equip.SLevel; i > 0; i--)
                {
                    var rCfg = EquipRefineConfigCategory.Instance.GetConfig(equipType, i - 1);
                    if (rCfg.Item1 > 0)
                    {
                        reward.Add(rCfg.Item1, rCfg.ItemCount1);
                    }

                    if (rCfg.Item2 > 0)
                    {
                        reward.Add(rCfg.Item2, rCfg.ItemCount2);
                    }

                    if (rCfg.Item3 > 0)
                    {
                        reward.Add(rCfg.Item3, rCfg.ItemCount3);
                    }
                }
            }

            // 合成的碎片
            if (hasEquipChip)
            {
                // Pieces are refunded at 100 per unit of the stack's Amount, only when
                // hasEquipChip is set.
                reward.Add(ItemHelper.GetPieceId(equip.ClassId), 100 * equip.Amount);
            }

            return reward;
        }
    }
}
