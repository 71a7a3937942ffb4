/*
 * Stores per-plan settings for hero spirit upgrades in one PlanData DData, keyed by the plan
 * number as a string. Each plan holds a name, an attribute-filter order with per-filter disable
 * flags, a chapter order with per-chapter level caps and disable flags, and counts of items
 * consumed. GetPlan creates missing containers on demand, and every getter and setter goes through
 * it. Each mutating method ends by assigning PlanData to itself. GetAvailableConfigs combines
 * these settings into a sorted list of config ids still open for upgrade. The item helpers
 * estimate the stock available to a plan that is not active.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Options;

namespace ETHotfix
{
    public static class HeroSpiritInfoExtension
    {

        public const int PLAN_NAME_LIMIT = 10;
        public static DData GetPlan(this HeroSpiritInfo self, int plan)
        {
            // PlanData and each plan's entry are created lazily, so even a read such as
            // GetPlanName stores an empty entry for an unseen plan.
            if (self.PlanData == null)
            {
                self.PlanData = new DData();
            }

            string planKey = plan.ToString();
            DData planData = self.PlanData.QueryData(planKey);
            if (planData == null)
            {
                planData = new DData();
                self.PlanData.SetData(planKey, planData);
            }

            return planData;
        }

        private static DData SetPlanData(this HeroSpiritInfo self, int plan, string key, string value)
        {
            DData planData = self.GetPlan(plan);
            // A null or empty value removes the key instead of storing an empty string.
            if (string.IsNullOrEmpty(value))
            {
                planData.Remove(key);
            }
            else
            {
                planData.SetString(key, value);
            }
            // Every mutating method here ends with this self-assignment after changing the nested
            // data in place.
            self.PlanData = self.PlanData;
            return planData;
        }
        public static string GetPlanName(this HeroSpiritInfo self, int plan)
        {
            string KEY_NAME = "name";
            return self.GetPlan(plan).QueryString(KEY_NAME);
        }
        public static DData SetPlanName(this HeroSpiritInfo self, int plan, string value)
        {
            string KEY_NAME = "name";
            return self.SetPlanData(plan, KEY_NAME, value);
        }
        /// <summary> 顺序设置取 </summary>
        public static List<int> GetPlanOrder(this HeroSpiritInfo self, int plan)
        {
            string KEY_ORDER = "order";
            List<int> result = self.GetPlan(plan).QueryIntList(KEY_ORDER);
            // Without a saved order, the default is the identity order; for example, three filters
            // give [0, 1, 2].
            if (result == null || result.Count <= 0)
            {
                result = new List<int>();
                for (int i = 0; i < HeroSpiritConfigCategory.AttrsFilterList.Count; i++)
                {
                    result.Add(i);
                }
            }
            return result;
        }
        /// <summary> 顺序设置存 </summary>
        public static DData SetPlanOrder(this HeroSpiritInfo self, int plan, List<int> value)
        {
            string KEY_ORDER = "order";
            DData planData = self.GetPlan(plan);
            // An empty list is removed rather than stored, which makes GetPlanOrder fall back to
            // the default order.
            if (value == null || value.Count <= 0)
            {
                planData.Remove(KEY_ORDER);
            }
            else
            {
                planData.Set(KEY_ORDER, value);
            }
            self.PlanData = self.PlanData;
            return planData;
        }

        /// <summary> 屏蔽获取（为了方便存储，禁用标识即顺序配置的位次） </summary>
        public static bool GetPlanDisable(this HeroSpiritInfo self, int plan, int index)
        {
            string KEY_DISABLE = "disable";
            List<bool> result = self.GetPlan(plan).QueryBooleanList(KEY_DISABLE);
            // index is a filter id, meaning a position in AttrsFilterList. An index past the
            // stored list reads as not disabled.
            return result != null && result.Count > index && result[index];
        }
        /// <summary> 设置形式存储 </summary>
        public static DData SetPlanDisable(this HeroSpiritInfo self, int plan, int index, bool value)
        {
            string KEY_DISABLE = "disable";
            DData planData = self.GetPlan(plan);
            List<bool> result = planData.QueryBooleanList(KEY_DISABLE);
            if (result == null)
            {
                result = new List<bool>();
            }
            // The list is padded with false up to index, so a 2-entry list set at index 4 becomes
            // [a, b, false, false, value].
            while (result.Count <= index)
            {
                result.Add(false);
            }
            result[index] = value;
            // Set writes the list back, which also covers a list that was just created.
            planData.Set(KEY_DISABLE, result);
            self.PlanData = self.PlanData;
            return planData;
        }

        /// <summary> 英雄之灵章节顺序获取 </summary>
        public static List<int> GetPlanChapterOrder(this HeroSpiritInfo self, int plan)
        {
            string KEY_ORDER = "cptorder";
            List<int> result = self.GetPlan(plan).QueryIntList(KEY_ORDER);
            if (result == null || result.Count <= 0)
            {
                result = new List<int>();
                // The default holds 0-based chapter indices below MaxChapter, while configs use
                // 1-based Chapter numbers.
                for (int i = 0; i < HeroSpiritConfigCategory.Instance.MaxChapter; i++)
                {
                    result.Add(i);
                }
            }
            return result;
        }
        /// <summary> 英雄之灵章节顺序设置 </summary>
        public static DData SetPlanChapterOrder(this HeroSpiritInfo self, int plan, List<int> value)
        {
            string KEY_ORDER = "cptorder";
            DData planData = self.GetPlan(plan);
            if (value == null || value.Count <= 0)
            {
                planData.Remove(KEY_ORDER);
            }
            else
            {
                planData.Set(KEY_ORDER, value);
            }
            self.PlanData = self.PlanData;
            return planData;
        }

        /// <summary> 英雄之灵章节限制，未指定分界 </summary>
        public static int GetPlanChapterUpper(this HeroSpiritInfo self, int plan, int index)
        {
            string KEY_UPPER = "cptupper";
            List<int> result = self.GetPlan(plan).QueryIntList(KEY_UPPER);
            // A chapter without an entry reads 0, which GetAvailableConfigs treats as having no
            // level cap.
            if (result != null && result.Count > index)
            {
                return result[index];
            }
            return 0;
        }
        /// <summary> 英雄之灵章节限制设置 </summary>
        public static DData SetPlanChapterUpper(this HeroSpiritInfo self, int plan, List<int> values)
        {
            string KEY_UPPER = "cptupper";
            DData planData = self.GetPlan(plan);
            // There is no empty-list removal here; values goes to Set as given.
            planData.Set(KEY_UPPER, values);
            self.PlanData = self.PlanData;
            return planData;
        }

        /// <summary> 英雄之灵章节默认忽略分界 </summary>
        public static bool GetPlanChapterDisable(this HeroSpiritInfo self, int plan, int index)
        {
            string KEY_DISABLE = "cptdisable";
            List<bool> result = self.GetPlan(plan).QueryBooleanList(KEY_DISABLE);
            return result != null && result.Count > index && result[index];
        }
        /// <summary> 英雄之灵章节设置设置 </summary>
        public static DData SetPlanChapterDisable(this HeroSpiritInfo self, int plan, List<bool> disables)
        {
            string KEY_DISABLE = "cptdisable";
            DData planData = self.GetPlan(plan);
            planData.Set(KEY_DISABLE, disables);
            self.PlanData = self.PlanData;
            return planData;
        }

        /// <summary> 获取激活道具消耗情况 </summary>
        public static DData GetPlanItems(this HeroSpiritInfo self, int plan)
        {
            string KEY_PLAN_ITEM = "items";
            DData planData = self.GetPlan(plan).QueryData(KEY_PLAN_ITEM);
            // A plan with no recorded items yields DData.Empty rather than null.
            return planData ?? DData.Empty;
        }
        public static int GetPlanItemUse(this HeroSpiritInfo self, int plan, int itemId)
        {
            string KEY_PLAN_ITEM = "items";
            DData planData = self.GetPlan(plan).QueryData(KEY_PLAN_ITEM);
            int itemNum = planData?.QueryInt(itemId.ToString()) ?? 0;
            return itemNum;
        }
        public static DData SetPlanItemUse(this HeroSpiritInfo self, int plan, int itemId, int num = 1)
        {
            string KEY_PLAN_ITEM = "items";
            DData planData = self.GetPlan(plan);
            DData planItems = planData.QueryData(KEY_PLAN_ITEM);
            if (planItems == null)
            {
                planItems = new DData();
                planData.SetData(KEY_PLAN_ITEM, planItems);
            }
            // The count is overwritten; AddPlanItemUse adds to it instead.
            planItems.SetInt($"{itemId}", num);
            self.PlanData = self.PlanData;
            return planData;
        }
        public static void AddPlanItemUse(this HeroSpiritInfo self, int plan, int itemId, int num = 1)
        {
            string KEY_PLAN_ITEM = "items";
            DData planData = self.GetPlan(plan);
            if (planData == null)
            {
                planData = new DData();
                self.PlanData.SetData(plan.ToString(), planData);
            }
            DData planItems = planData.QueryData(KEY_PLAN_ITEM);
            if (planItems == null)
            {
                planItems = new DData();
                planData.SetData(KEY_PLAN_ITEM, planItems);
            }

            string itemKey = itemId.ToString();
            int lastNum = planItems.QueryInt(itemKey);
            // The result is clamped at 0, so 2 + (-5) stores 0.
            planItems.SetInt(itemKey, Math.Max(0, lastNum + num));
            self.PlanData = self.PlanData;
        }
        public static DData ClearPlanItemsUse(this HeroSpiritInfo self, int plan)
        {
            string KEY_PLAN_ITEM = "items";
            DData planData = self.GetPlan(plan);
            if (planData != null)
            {
                planData.Remove(KEY_PLAN_ITEM);
                self.PlanData = self.PlanData;
            }
            return planData;
        }
        public static int GetPlanItemRemain(this HeroSpiritInfo self, int plan, int itemId)
        {
            //当前
            if (plan == self.Plan)
            {
                // For the active plan, the inventory count already is the remaining stock.
                return ((IRoleObject)self).Domain.GetItemNum(itemId);
            }

            //其他激活
            int itemUse = self.GetPlanItemUse(plan, itemId);
            //道具总数
            int itemTotal = self.GetPlanItemTotal(itemId);
            // For another plan, the remainder is inventory plus the active plan's use minus this
            // plan's use. For example, 10 held, 4 used by the active plan and 6 used by this plan
            // gives 8.
            int itemRemain = itemTotal - itemUse;
            return itemRemain;
        }
        public static int GetPlanItemTotal(this HeroSpiritInfo self, int itemId)
        {
            // Items held plus those already consumed by the active plan.
            int itemTotal = ((IRoleObject)self).Domain.GetItemNum(itemId) + self.GetPlanItemUse(self.Plan, itemId);
            return itemTotal;
        }

        public static List<int> GetAvailableConfigs(this HeroSpiritInfo self, int plan)
        {
            List<int> filterList = self.GetPlanOrder(plan);
            List<int> cptOrderList = self.GetPlanChapterOrder(plan);
            //章节限制总控
            Dictionary<int, int> cptLimitLevelsByCpt = new Dictionary<int, int>();
            // cptOrderList must hold at least MaxChapter entries, or cptOrderList[i] throws.
            int maxChapter = HeroSpiritConfigCategory.Instance.MaxChapter;
            for (int i = 0; i < maxChapter; i++)
            {
                int cpt = cptOrderList[i];
                //摒弃
                bool cptDisable = self.GetPlanChapterDisable(plan, cpt);
                if (cptDisable) continue;
                int limitLevel = self.GetPlanChapterUpper(plan, cpt);
                //排除已满级
                if (limitLevel <= 0 || ((IRoleObject)self).Domain.HeroSpiritContainer.GetChapterAchieve(plan, cpt + 1) < limitLevel)
                {
                    cptLimitLevelsByCpt[cpt + 1] = limitLevel;
                }
            }

            //筛选获取符合条件的
            List<string> filters = new List<string>();
            for (int i = 0; i < filterList.Count; i++)
            {
                int flterId = filterList[i];
                // Filter ids outside AttrsFilterList, or disabled for this plan, are dropped. The
                // remaining filters keep the plan's order.
                if (HeroSpiritConfigCategory.AttrsFilterList.Count > flterId && !self.GetPlanDisable(plan, flterId))
                {
                    filters.Add(HeroSpiritConfigCategory.AttrsFilterList[flterId]);
                }
            }

            List<int> sortList = new List<int>();
            foreach (var entry in HeroSpiritConfigCategory.Instance.GetAll())
            {
                if (entry is not HeroSpiritConfig config)
                {
                    continue;
                }
                //摒弃或者无等级限制或者章节满级
                if (config.Disable || config.IsSkill() || !cptLimitLevelsByCpt.ContainsKey(config.Chapter)) continue;

                //已激活且强化满级
                HeroSpiritEns ens = ((IRoleObject)self).Domain.HeroSpiritContainer.GetEns(plan, config.Id);
                // An entry that is active and at or above the config's Star is skipped.
                if (ens != null && ens.IsActive && ens.Star >= config.Star) continue;

                // A config needs only one matching filter, and the break keeps it from being added
                // twice.
                foreach (string filter in filters)
                {
                    //满足筛选
                    if (!config.IsSatisfyFilter(((IRoleObject)self).Domain.Player, plan, filter)) continue;

                    sortList.Add(config.Id);
                    break;
                }
            }

            // Each id gets a ulong key built with SetSortValueBits. The id goes in with arguments
            // 0 and 20. Each filter writes a flag at 20 + maxCount - i, so earlier filters take
            // higher positions. The chapter position goes in with arguments 50 and 4.
            int maxCount = filters.Count;
            sortList.SortQ(item =>
            {
                //读取配置项
                HeroSpiritConfig config = HeroSpiritConfigCategory.Instance.Get(item);
                ulong sortSeg = 0;
                sortSeg.SetSortValueBits(0, 20, item);
                for (int i = 0; i < filters.Count; i++)
                {
                    sortSeg.SetSortValueBits(20 + maxCount - i, config.IsSatisfyFilter(((IRoleObject)self).Domain.Player, plan, filters[i]));
                }
                // Config chapters are 1-based while the order holds 0-based indices. A chapter
                // missing from the order gets position 15.
                int index = cptOrderList.IndexOf(config.Chapter - 1);
                if (index < 0)
                {
                    index = 15;
                }
                sortSeg.SetSortValueBits(50, 4, index);
                return sortSeg;
            });
            return sortList;
        }
    }
}
